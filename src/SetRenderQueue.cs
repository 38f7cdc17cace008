using UnityEngine;

/// <summary>
/// Sets the target renderer render queue
/// </summary>
[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour {
	[SerializeField]
	protected int queue = 3000;

	protected void Awake() {
		// Reading materials gives this renderer its own copies, leaving shared materials
		// unchanged.
		Material[] mats = GetComponent<Renderer>().materials;
		foreach( Material m in mats ) {
			m.renderQueue = queue;
		}
	}
}
