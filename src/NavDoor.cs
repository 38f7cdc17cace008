/*
 * Exposes a start Transform, assigned in the Inspector, on a component with no behaviour of its
 * own.
 */
using UnityEngine;

public class NavDoor : MonoBehaviour {
	[SerializeField] public Transform startTransform;
}
