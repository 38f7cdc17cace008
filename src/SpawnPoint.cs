using UnityEngine;

public class SpawnPoint : MonoBehaviour {

	/// <summary> Whether to apply random y rotation </summary>
	[SerializeField] private bool randomRotation;
	/// <summary> Particles that play upon spawning </summary>
	[SerializeField] private ParticleSystem[] spawnParticles;

	/// <summary> Whether the spawn is reserved by another player </summary>
	private bool reserved;
	/// <summary> Layer mask of objects that could prevent another spawn </summary>
	private LayerMask reserveMask;

	void Awake() {
		// Builds a single-layer mask from the layer index.
		reserveMask = 1 << LayerMask.NameToLayer("Players"); // Players can't be near spawn when spawning
		reserved = false;
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) r.enabled = false; // Hide gizmo on play
	}
	void Update () {
	}

	/// <summary> Get a ranodm Y rotation or just the spawn's rotation </summary>
	public Quaternion Rotation() {
		// Integer overload of Random.Range, so facings are whole degrees from 0 to 359.
		if (randomRotation) return Quaternion.Euler(new Vector3(0, Random.Range(0, 360), 0));
		return transform.rotation;
	}
	/// <summary> Reserve spawn for local player if available </summary>
	public bool Reserve() {
		// Can't reserve if already reserved or players nearby
		if (reserved) return false;
		// Any player within 25 units blocks the reservation, regardless of which player is asking.
		if (Physics.CheckSphere(transform.position, 25, reserveMask)) return false;
		// Reserve and display green
		reserved = true;
		// Accessing material creates per-renderer instances, so only this spawn's renderers turn
		// green.
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) r.material.color = Color.green;
		return true;
	}
	/// <summary> Spawn the player </summary>
	public void DoSpawn() {
		// Clear vars
		reserved = false;
		// Releases the reservation so the spot can be reserved again.
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) r.material.color = Color.white;
		// Play spawn particles
		foreach (ParticleSystem p in spawnParticles) p.Play();
	}
}
