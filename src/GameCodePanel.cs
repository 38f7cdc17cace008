/*
 * Checks a game code typed or pasted into the input and joins its lobby. buttonCover is shown
 * whenever LobbyManager rejects the current code.
 */
using UnityEngine.UI;
using UnityEngine;

public class GameCodePanel : MonoBehaviour
{
	[SerializeField]
	private GameObject buttonCover;
	[SerializeField]
	private InputField input;

	public void OnValueChanged( string gameCode )
	{
		string s = gameCode.ToUpper();
		
		// Writing the upper-cased text back fires OnValueChanged again with the upper-case string.
		// That second call does the validity check, which is why this one returns early.
		if( !string.Equals( gameCode, s ) )
		{
			input.text = s;
			return;
		}

		buttonCover.SetActive( !LobbyManager.Instance().IsValidGameLobbyId( gameCode ) );
	}

	public void OnEndEdit( string gameCode )
	{
		buttonCover.SetActive( !LobbyManager.Instance().IsValidGameLobbyId( gameCode ) );
	}

	void OnEnable()
	{
		if( LobbyManager.Instance().IsValidGameLobbyId( UniClipboard.GetText() ) )
		{
			input.text = UniClipboard.GetText();
		}
	}

	public void Join()
	{
		LobbyManager.Instance().TryGameLobby( input.text, true, GameType.COUNT );
	}

	public void Paste()
	{
		if( LobbyManager.Instance().IsValidGameLobbyId( UniClipboard.GetText() ) )
		{
			input.text = UniClipboard.GetText();
		}
	}
}
