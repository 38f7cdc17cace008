/*
 * Dismiss deactivates this game object, hiding it until something reactivates it.
 */
using UnityEngine;

public class SignInBG : MonoBehaviour {
	public void Dismiss()
	{
		gameObject.SetActive(false);
	}
}
