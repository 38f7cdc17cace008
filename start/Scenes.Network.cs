using UnityEngine;
using UnityEngine.UI;

namespace Start {
	// The first scene's network objects: the Photon manager, the party lobby manager, the join prompts, the
	// connectivity prompt's retry button, the version label and the online/offline switch.
	public static partial class Scenes {
		static partial void BuildNetwork(Transform canvas) {
			Build.Obj("NetworkManager", null, false).AddComponent<NetworkManagerTorrinex>().gameObject.SetActive(true);
			// The party lobby's manager and its screen (hidden until a lobby opens; the lobby's part fills it in).
			LobbyManager lobbyManager = Build.Obj("LobbyManager", null, false).AddComponent<LobbyManager>();
			Build.Set(lobbyManager, "gameLobbyMenu", Build.Obj("GameLobby", canvas, false).AddComponent<GameLobbyMenu>());
			lobbyManager.gameObject.SetActive(true);

			// The prompts: over the start menu, the death menu, and at the bottom of the others.
			GameObject prompts = Build.Obj("JoinGamePromptController", null, false);
			JoinGamePromptController controller = prompts.AddComponent<JoinGamePromptController>();
			Transform promptCanvas = Build.Obj("Canvas", prompts.transform).transform;
			promptCanvas.gameObject.AddComponent<Canvas>();
			foreach (string field in new[] { "startPrompt", "deathPrompt", "bottomPrompt" }) {
				JoinGamePrompt prompt = Build.Obj(field, promptCanvas).AddComponent<JoinGamePrompt>();
				GameObject panel = Build.Obj("Panel", prompt.transform, false);
				Build.Set(prompt, "panel", panel);
				Build.Set(prompt, "nameText", Build.Label(panel.transform, "Name", ""));
				Build.Button(panel.transform, "Join", "Join", prompt.Accept);
				Build.Set(controller, field, prompt);
			}
			prompts.SetActive(true);

			// The connectivity prompt's retry.
			Transform overlay = ConnectionOverlay.Instance().transform.Find("Canvas");
			Button retry = Build.Button(overlay.Find("ConnectivityPrompt"), "Retry", "Retry", null);
			PhotonConnectButton connect = retry.gameObject.AddComponent<PhotonConnectButton>();
			Build.Set(connect, "connectivityPrompt", overlay.Find("ConnectivityPrompt").gameObject);
			Build.Set(connect, "connectingPrompt", overlay.Find("ConnectingPrompt").gameObject);
			retry.onClick.AddListener(connect.OnClick);
			// The connecting and loading prompts close once the map they wait for is on screen.
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => {
				if (scene.name.StartsWith("battleMap") || scene.name == "Tutorial") ConnectionOverlay.Instance().OnConnectingPromptClosed();
			};

			GameObject status = Build.Obj("Network", canvas, false);
			Text version = Build.Label(status.transform, "Version", "");
			Build.Set(version.gameObject.AddComponent<VersionAndPlayers>(), "text", version);

			// Offline play: the switch enables the object that enters offline mode, or the one that leaves it (the menus' part puts the switch on the start menu).
			GameObject offline = Build.Obj("OfflineMode", status.transform, false);
			offline.AddComponent<OfflineMode>();
			GameObject online = Build.Obj("OnlineMode", status.transform, false);
			online.AddComponent<OnlineMode>();
			Build.Toggle(status.transform, "Offline", "Offline", on => {
				offline.SetActive(on);
				online.SetActive(!on);
			});
			status.SetActive(true);
		}
	}
}
