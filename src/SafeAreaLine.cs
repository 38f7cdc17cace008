/*
 * Scales this object to a radius, hiding it when the radius is not positive, and sizes the child
 * line to match.
 */
using UnityEngine;

public class SafeAreaLine : MonoBehaviour {
	[SerializeField]
	public int segments = 36;
	public void SetRadius(float radius) {
		if (radius <= 0f) {
			transform.localScale = Vector3.zero;
			return;
		}
		
		transform.localScale = Vector3.one * radius;
		// Radius 16 gives tiling 2.
		float texScale = 0.125f * Mathf.Round(radius);
		float lineWidth = 0.8f / radius;
		
		LineRenderer r = GetComponentInChildren<LineRenderer>();
		
		r.sharedMaterial.SetTextureScale("_MainTex", new Vector2(texScale, 1f));
		r.startWidth = r.endWidth = lineWidth;
	}
}
