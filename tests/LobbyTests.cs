using Start;
using UnityEngine;
using Xunit;

public class LobbyTests {
	// A solos lobby from the matchmaking menu: its code, the clipboard, chat, options, then ready and into a room.
	[Fact]
	public void LobbyCreatedReadiedAndStarted() {
		Boot.Fresh();
		foreach (string c in new[] { "wait 1", "click Party", "click Solos", "wait 3", "click Copy" }) Commands.Run(c);
		string code = UniClipboard.GetText();
		Assert.True(LobbyManager.Instance().IsValidGameLobbyId(code));
		Assert.Contains("GameLobby/GameCode/Code: " + code, Commands.Show());
		Commands.Run("type GameCode/Code " + code.Substring(0, 6));
		Assert.Contains("Join/Cover", Commands.Show());
		Commands.Run("click GameCode/Paste");
		Assert.DoesNotContain("Join/Cover", Commands.Show());

		foreach (string c in new[] { "type ChatInput hello shit", "click Send", "click InviteOnly", "wait 1" }) Commands.Run(c);
		Assert.Contains("hello ****", Commands.Show());
		Assert.True(LobbyManager.Instance().InviteOnly());

		Commands.Run("click ReadyButton");
		Commands.Run("wait 2");
		Assert.Contains("partialCover/Message: STARTING IN", Commands.Show());
		Commands.Run("wait 5");
		Assert.True(PhotonNetwork.inRoom);
		Assert.Equal(GameType.SOLO, (GameType)PhotonNetwork.room.customProperties["gameType"]);
	}

	// Started with a friend's invite link: the friend is added and listed in the matchmaking menu, then removed after the prompt.
	[Fact]
	public void FriendAddedByLinkAndRemoved() {
		System.Environment.SetEnvironmentVariable("GAME_DEEP_LINK", "https://invite.example/gunsroyale.html?friendId=FRIEND1&displayName=Bob+B");
		Boot.Fresh();
		Commands.Run("wait 3");
		System.Environment.SetEnvironmentVariable("GAME_DEEP_LINK", null);
		Assert.True(NetworkManagerTorrinex.Instance().IsFriend("FRIEND1"));
		string screen = Commands.Show();
		Assert.Contains("Matchmaking/Friends/Divider3: OFFLINE", screen);
		Assert.Contains("Matchmaking/Friends/Friend(Clone)/Name: Bob B", screen);

		foreach (string c in new[] { "click Friend(Clone)/Info", "click FriendInfo/Remove", "click RemovePrompt/Yes" }) Commands.Run(c);
		Assert.False(NetworkManagerTorrinex.Instance().IsFriend("FRIEND1"));
		Assert.DoesNotContain("Bob B", Commands.Show());
	}
}
