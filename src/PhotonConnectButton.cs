/*
 * Reconnect button: a click disconnects, connects again and shows the connecting prompt. Reaching
 * the master server or joining the lobby hides both the connecting and connectivity prompts.
 */
using UnityEngine;
using Photon;

public class PhotonConnectButton : PunBehaviour 
{
	[SerializeField] private GameObject connectivityPrompt;
	[SerializeField] private GameObject connectingPrompt;

	public void OnClick()
	{
		NetworkManagerTorrinex.Instance().Disconnect();
		NetworkManagerTorrinex.Instance().Connect();

		connectingPrompt.SetActive(true);
	}

	public override void OnConnectedToMaster()
	{
		connectivityPrompt.SetActive(false);
		connectingPrompt.SetActive(false);
	}

	public override void OnJoinedLobby()
	{
		connectivityPrompt.SetActive(false);
		connectingPrompt.SetActive(false);
	}
}
