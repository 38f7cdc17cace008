/*
 * Moves its object at a constant velocity per second, independent of frame rate, and destroys it
 * ttl seconds after Start.
 */
using UnityEngine;

public class SpawnEffect : MonoBehaviour {
	#region member variables
	[SerializeField]
	private float ttl;
	[SerializeField]
	private Vector3 velocity;
	#endregion

	#region life cycle
	private void Start()
	{
		Destroy(gameObject, ttl);
	}

	void Update()
	{
		transform.position += velocity * Time.deltaTime;
	}
	#endregion
}
