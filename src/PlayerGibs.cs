using UnityEngine;

public class PlayerGibs : MonoBehaviour {
    [SerializeField]
    private GameObject[] topGibs;   // The top part of the player model
    [SerializeField]
    private GameObject[] middleGibs;   // The middle part of the player model
    [SerializeField]
    private GameObject[] bottomGibs;   // The bottom part of the player model

    [SerializeField]
    private float seconds = 3f;  // The seconds that each gib will stay on screen before being disposed

    public void SetColors(Color top, Color middle, Color bottom) {
        foreach (GameObject gib in topGibs) {
            // Setting renderer.material gives each renderer its own material copy, so gibs can
            // take different colours without changing shared assets.
            foreach (Renderer renderer in gib.GetComponentsInChildren<Renderer>()) {
                renderer.material.color = top;
            }
        }
        foreach (GameObject gib in middleGibs) {
            foreach (Renderer renderer in gib.GetComponentsInChildren<Renderer>()) {
                renderer.material.color = middle;
            }
        }
        foreach (GameObject gib in bottomGibs) {
            foreach (Renderer renderer in gib.GetComponentsInChildren<Renderer>()) {
                renderer.material.color = bottom;
            }
        }
    }

	// Use this for initialization
	void Start () {
        // Pieces are detached before the root is destroyed, otherwise they would be destroyed
        // along with it.
        foreach (Rigidbody rigidbody in GetComponentsInChildren<Rigidbody>()) {
            rigidbody.AddExplosionForce(250, transform.position, 2); // explosion
            rigidbody.AddTorque(Random.rotation * Vector3.up * 150f); // helicopter
            rigidbody.transform.parent = null; // parent goes off by itself
            // Each piece lasts between 10% and 110% of the given seconds, so the pieces vanish at
            // staggered times rather than together.
            Destroy(rigidbody.gameObject, seconds * Random.Range(0.1f, 1.1f)); // destroys the pieces for memory concerns
        }
        Destroy(gameObject);
	}
}
