/*
 * Takes the network manager out of offline mode each time this component is enabled, the reverse
 * of OfflineMode.
 */
using UnityEngine;

public class OnlineMode : MonoBehaviour
{
	private void OnEnable()
	{
		NetworkManagerTorrinex.Instance().ExitOfflineMode();
	}
}
