using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One place on screen where JoinGamePromptController offers a room or a friend's lobby. It stays
/// up until the offer expires, is cleared, or is accepted with Join.
/// </summary>
public class JoinGamePrompt : MonoBehaviour
{
	[SerializeField] GameObject panel;
	[SerializeField] Text text;

	JoinGamePromptController.PromptInfo current;

	public void Prompt(JoinGamePromptController.PromptInfo promptInfo)
	{
		current = promptInfo;
		text.text = promptInfo.friend ? promptInfo.friendDisplayName : (string)promptInfo.roomInfo.CustomProperties["creator"];
		panel.SetActive(true);
	}

	void Update()
	{
		if (current != null && current.Expired())
			Clear();
	}

	public void Clear()
	{
		if (current == null)
			return;
		current = null;
		panel.SetActive(false);
		JoinGamePromptController.Instance().DonePrompting();
	}

	public void Clear(string roomName)
	{
		if (current != null && current.roomInfo != null && current.roomInfo.Name == roomName)
			Clear();
	}

	public void Join()
	{
		JoinGamePromptController.PromptInfo info = current;
		Clear();
		if (info == null)
			return;
		if (!string.IsNullOrEmpty(info.lobbyId))
			LobbyManager.Instance().TryGameLobby(info.lobbyId, true, GameType.COUNT);
		else
			NetworkManagerTorrinex.Instance().JoinGame(info.roomInfo.Name, false, info.friend, null);
	}
}
