using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OnlineTests {
	// Online, Solo finds no open room, creates one with a map and the settings, and plays it; bots fill it; leaving ends it.
	[Fact]
	public void OnlineQuickMatchFromTheStartMenu() {
		Boot.Fresh();
		PlayerPrefs.SetInt("hasPlayedFirstGame", 1);
		foreach (string c in new[] { "wait 1", "click Play", "click Solo", "wait 2" }) Commands.Run(c);
		Assert.True(PhotonNetwork.inRoom);
		Assert.Equal("battleMap" + ((int)PhotonNetwork.room.customProperties["map"] + 1), SceneManager.GetActiveScene().name);
		Assert.True(PhotonNetwork.room.customProperties.ContainsKey("settings"));
		Assert.DoesNotContain("Connecting", Commands.Show());

		Commands.Run("wait 20");
		Assert.Equal(PhotonNetwork.room.MaxPlayers, MatchManager.PlayersLeft());
		Commands.Run("click Leave");
		Commands.Run("wait 3");
		Assert.False(PhotonNetwork.inRoom);
		Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
	}

	// A new room is offered by a prompt; if it closes before the join, Solo's matchmaking takes over; leaving early returns to the start.
	[Fact]
	public void JoiningARoomThatHasClosed() {
		Boot.Fresh();
		PlayerPrefs.SetInt("hasPlayedFirstGame", 1);
		Commands.Run("wait 1");
		ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable { { "map", 0 }, { "creator", "Other" }, { "gameType", GameType.SOLO } };
		RoomInfo room = PhotonStandIn.AddRoom("other", properties, 1, 20);
		Commands.Run("wait 1");
		Assert.Contains("startPrompt/Panel/Join", Commands.Show());
		Commands.Run("click Join");
		room.IsOpen = false;
		Commands.Run("wait 2");
		Assert.True(PhotonNetwork.inRoom);
		Assert.NotEqual("other", PhotonNetwork.room.Name);

		Commands.Run("click Leave");
		Commands.Run("wait 1");
		Assert.False(PhotonNetwork.inRoom);
		Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
	}
}
