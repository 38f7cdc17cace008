/*
 * Declares a MonoBehaviour component type that can be attached to a GameObject.
 */
using UnityEngine;

public class NetworkedBullets : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
