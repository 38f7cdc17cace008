/*
 * Keeps the most recently awakened instance as a static reference and shows a message in its
 * window when opened.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationWindow : MonoBehaviour {

	[SerializeField] private GameObject window;
	[SerializeField] private Text text;

	public static ConfirmationWindow confirmationWindow;

	private void Awake() {
		confirmationWindow = this;
	}

	public static ConfirmationWindow Instance() {
		return confirmationWindow;
	}

	public void Open( string msg ) {
		text.text = msg;
		window.SetActive( true );
	}
}
