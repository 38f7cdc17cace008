/*
 * Connection status overlay that survives scene loads. Each Show method turns on exactly one
 * prompt plus the canvas and hides the failsafe button. HideAll turns everything off and brings
 * the failsafe button back, and every close handler ends up there.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectionOverlay : MonoBehaviour {

	[SerializeField] private GameObject connectivityPrompt;
	[SerializeField] private GameObject joinFailPrompt;
	[SerializeField] private Text joinFailText;
	[SerializeField] private GameObject connectingPrompt;
	[SerializeField] private GameObject loadingPrompt;
	[SerializeField] private GameObject canvas;
	[SerializeField] private GameObject failsafeButton;

	private static ConnectionOverlay _instance;

	private void Awake() {
		DontDestroyOnLoad( gameObject );
		// Each new instance's Awake replaces the static reference.
		_instance = this;
	}

	public static ConnectionOverlay Instance() {
		return _instance;
	}

	public void HideAll() {
		canvas.SetActive( false );
		connectivityPrompt.SetActive( false );
		joinFailPrompt.SetActive( false );
		loadingPrompt.SetActive( false );
		connectingPrompt.SetActive( false );
		// This is the only method that shows the failsafe button. Every prompt hides it.
		failsafeButton.SetActive( true );
	}

	public void ShowConnectivityPrompt() {
		connectivityPrompt.SetActive( true );
		joinFailPrompt.SetActive( false );
		connectingPrompt.SetActive( false );
		loadingPrompt.SetActive( false );
		canvas.SetActive( true );
		failsafeButton.SetActive( false );
	}

	public void ShowJoinFailPrompt( int code ) {
		connectivityPrompt.SetActive( false );
		joinFailPrompt.SetActive( true );
		// The error code is passed as an argument to the localized "gr_171" string.
		joinFailText.text = string.Format( Localizer.String( "gr_171", false, new string[] { code.ToString() } ) );
		connectingPrompt.SetActive( false );
		loadingPrompt.SetActive( false );
		canvas.SetActive( true );
		failsafeButton.SetActive( false );
	}

	public void ShowJoinFriendFailPrompt() {
		connectivityPrompt.SetActive( false );
		joinFailPrompt.SetActive( true );
		joinFailText.text = string.Format( Localizer.String("gr_264") );
		connectingPrompt.SetActive( false );
		loadingPrompt.SetActive( false );
		canvas.SetActive( true );
		failsafeButton.SetActive( false );
	}

	public void ShowConnectingPrompt() {
		connectivityPrompt.SetActive( false );
		joinFailPrompt.SetActive( false );
		connectingPrompt.SetActive( true );
		loadingPrompt.SetActive( false );
		canvas.SetActive( true );
		failsafeButton.SetActive( false );
	}

	public void ShowLoadingPrompt() {
		connectivityPrompt.SetActive( false );
		joinFailPrompt.SetActive( false );
		connectingPrompt.SetActive( false );
		loadingPrompt.SetActive( true );
		canvas.SetActive( true );
		failsafeButton.SetActive( false );
	}

	public void OnConnectivityPromptClosed() {
		HideAll();
	}

	public void OnJoinFailPromptClosed() {
		HideAll();
	}

	public void OnConnectingPromptClosed() {
		HideAll();
	}
}
