using UnityEngine;

// A mesh drawn in the skin colour: the first skin part of a body tints its material (BraTech's
// Colorize) and the others share that material.
public class SkinPart : BraTech {

	public void ShareMaterial(Material material) {
		foreach (MeshRenderer rend in GetComponentsInChildren<MeshRenderer>(true)) {
			rend.sharedMaterial = material;
		}
	}
}
