	/*
	 * Adds nothing to Menu: it opens, closes and handles invites exactly as the base does.
	 */
	using UnityEngine;
using UnityEngine.SceneManagement;

	public class MenuJoin : Menu {
}
