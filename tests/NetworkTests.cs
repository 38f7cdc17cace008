using Start;
using Xunit;

public class NetworkTests {
	// On start the game connects to the lobby and to chat; offline mode and back connects again.
	[Fact]
	public void ConnectingOnStartReachesTheLobby() {
		Boot.Fresh();
		Commands.Run("wait 1");
		Assert.Equal(ClientState.JoinedLobby, PhotonNetwork.connectionStateDetailed);
		Assert.True(NetworkManagerTorrinex.Instance().CanChat());
		Assert.Contains("Network/Version: VERSION 0.1", Commands.Run("show"));

		Commands.Run("click Offline");
		Assert.True(NetworkManagerTorrinex.IsInOfflineMode());
		Commands.Run("click Offline");
		Commands.Run("wait 1");
		Assert.False(PhotonNetwork.offlineMode);
		Assert.Equal(ClientState.JoinedLobby, PhotonNetwork.connectionStateDetailed);
	}

	// Refused connections are retried as NetworkManagerTorrinex says, then the connectivity prompt's Retry connects.
	[Fact]
	public void ARefusedConnectionEndsInTheConnectivityPrompt() {
		Boot.Fresh();
		PhotonStandIn.Refuse = true;
		Commands.Run("wait 1");
		Assert.DoesNotContain("ConnectivityPrompt", Commands.Run("show"));
		Commands.Run("wait 4");
		Assert.Contains("ConnectivityPrompt/Retry", Commands.Run("show"));

		PhotonStandIn.Refuse = false;
		Commands.Run("click Retry");
		Commands.Run("wait 1");
		Assert.Equal(ClientState.JoinedLobby, PhotonNetwork.connectionStateDetailed);
		Assert.DoesNotContain("ConnectivityPrompt", Commands.Run("show"));
	}
}
