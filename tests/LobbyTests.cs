using System.Collections.Generic;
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

	// A fresh start from friend FRIEND1's invite link ("Bob B"), who is a friend once the game is up.
	static void StartedWithFriendsLink() {
		System.Environment.SetEnvironmentVariable("GAME_DEEP_LINK", "https://invite.example/gunsroyale.html?friendId=FRIEND1&displayName=Bob+B");
		Boot.Fresh();
		Commands.Run("wait 3");
		System.Environment.SetEnvironmentVariable("GAME_DEEP_LINK", null);
		Assert.True(NetworkManagerTorrinex.Instance().IsFriend("FRIEND1"));
	}

	// Started with a friend's invite link: the friend is added and listed in the matchmaking menu, then removed after the prompt.
	[Fact]
	public void FriendAddedByLinkAndRemoved() {
		StartedWithFriendsLink();
		string screen = Commands.Show();
		Assert.Contains("Matchmaking/Friends/List/Divider3: OFFLINE", screen);
		Assert.Contains("Matchmaking/Friends/List/Friend(Clone)/Name: Bob B", screen);
		Assert.DoesNotContain("No friends yet", screen);

		foreach (string c in new[] { "click Friend(Clone)/Info", "click FriendInfo/Remove", "click RemovePrompt/Yes" }) Commands.Run(c);
		Assert.False(NetworkManagerTorrinex.Instance().IsFriend("FRIEND1"));
		Assert.DoesNotContain("Bob B", Commands.Show());
	}

	// A friend in a lobby invites the player (PhotonStandIn plays the friend): the join prompt's Join opens the lobby screen on that lobby.
	[Fact]
	public void FriendsLobbyInviteAcceptedOpensTheLobby() {
		StartedWithFriendsLink();

		// The friend's lobby and its heartbeat, as the friend's game sends it on the lobby's channel.
		string code = LobbyManager.Instance().CreateGameLobbyId();
		LobbyManager.LobbyUpdateMessage beat = new LobbyManager.LobbyUpdateMessage {
			id = code, capacity = 4, gameType = GameType.SQUAD,
			playerInfo = new LobbyManager.PlayerInfo { id = "FRIEND1", name = "Bob B" }
		};
		string heartbeat = JsonUtility.ToJson(beat);
		PhotonStandIn.ChatPrivateMessage("FRIEND1", PlayerPrefs.GetString("friendId"),
			JsonUtility.ToJson(new LobbyManager.GameLobbyInvite { id = code, displayName = "Bob B" }));
		Commands.Run("wait 0.5");
		Assert.Contains("startPrompt/Panel/Name: Bob B", Commands.Show());

		System.IO.TextWriter stderr = System.Console.Error;
		System.IO.StringWriter errors = new System.IO.StringWriter();
		System.Console.SetError(errors);
		try {
			Assert.Equal("", Commands.Run("click startPrompt/Panel/Join"));
			Assert.Contains("GameLobby/fullCover/Message", Commands.Show());
			for (int i = 0; i < 4; ++i) {
				PhotonStandIn.ChatMessage(code, "FRIEND1", heartbeat);
				Commands.Run("wait 1");
			}
		} finally {
			System.Console.SetError(stderr);
		}
		Assert.Equal("", errors.ToString());
		Assert.True(NetworkManagerTorrinex.Instance().IsInGameLobby(code));
		string screen = Commands.Show();
		Assert.Contains("GameLobby/GameCode/Code: " + code, screen);
		Assert.Contains("GameLobby/GameType: SQUAD", screen);
		Assert.Matches(@"GameLobby/Players/Player\(Clone\)(\[\d\])?/Name: Bob B", screen);
		Assert.DoesNotContain("GameLobby/fullCover", screen);
		Assert.DoesNotContain("startPrompt/Panel", screen);
	}

	// A newly listed room under the player's own name is not offered, and the next new room still is.
	[Fact]
	public void OwnRoomIsNotOfferedButTheNextNewRoomIs() {
		Boot.Fresh();
		Commands.Run("wait 3");
		PhotonStandIn.AddRoom("Own", new ExitGames.Client.Photon.Hashtable { { "creator", PhotonNetwork.playerName } }, 1, 20);
		Commands.Run("wait 1");
		Assert.DoesNotContain("Prompt/Panel", Commands.Show());
		PhotonStandIn.AddRoom("Other", new ExitGames.Client.Photon.Hashtable { { "creator", "Ann" } }, 1, 20);
		Commands.Run("wait 1");
		Assert.Contains("startPrompt/Panel/Join", Commands.Show());
	}

	// The friends menu lists known names before "unknown" ones, and this game version before an older one, whatever order they come in.
	[Fact]
	public void FriendsMenuListsKnownNamesAndThisVersionFirst() {
		Boot.Fresh();
		Commands.Run("wait 1");
		MenusManager.Instance().OpenMenu(MenuType.FRIENDS);
		string version = NetworkManagerTorrinex.Instance().GameVersion();
		NetworkManagerTorrinex.FriendStatus older = new NetworkManagerTorrinex.FriendStatus(true, "F1", "Ann", "0.0");
		NetworkManagerTorrinex.FriendStatus same = new NetworkManagerTorrinex.FriendStatus(true, "F2", "Bob", version);
		NetworkManagerTorrinex.FriendStatus unknownOlder = new NetworkManagerTorrinex.FriendStatus(true, "F3", "unknown", "0.0");
		NetworkManagerTorrinex.FriendStatus unknownSame = new NetworkManagerTorrinex.FriendStatus(true, "F4", "unknown", version);
		List<NetworkManagerTorrinex.FriendStatus> list = new List<NetworkManagerTorrinex.FriendStatus> { unknownOlder, unknownSame, older, same };
		MenuFriends.Instance().Populate(list);
		Assert.Equal(new[] { same, older, unknownSame, unknownOlder }, list);
	}
}
