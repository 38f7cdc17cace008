using UnityEngine;

// A mesh drawn in the skin colour: the first part of a body tints its own material and the others
// share it.
public class SkinPart : MonoBehaviour {

	public Material Colorize(Color color) {
		MeshRenderer rend = GetComponent<MeshRenderer>();
		rend.material.color = color;
		return rend.material;
	}

	public void ShareMaterial(Material material) {
		GetComponent<MeshRenderer>().sharedMaterial = material;
	}
}
