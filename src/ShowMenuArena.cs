/*
 * On enable, shows the MenuArena singleton when one exists.
 */
using UnityEngine;

public class ShowMenuArena : MonoBehaviour {
	private void OnEnable () {
		if (MenuArena.Instance () != null) {
			MenuArena.Instance ().Show ();
		}
	}
}
