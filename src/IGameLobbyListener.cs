/*
 * Listener for lobby events: showing and hiding the lobby, connecting and connected, chat messages
 * with a highlight flag, lobby state or matchmaking changes, and failure with a reason string.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public interface IGameLobbyListener
{
	void OnGameLobbyShow();

	void OnGameLobbyHide(bool quitMatchmaking);

	void OnGameLobbyConnecting();

	void OnGameLobbyConnected();

	void OnGameLobbyChatMessage(string sender, string message, bool highlight);

	void OnGameLobbyStateChanged(LobbyManager.GameLobby gameLobby);

	void OnGameLobbyMatchmakingChanged(LobbyManager.GameLobby gameLobby);

	void OnGameLobbyFailed(string reason);
}
