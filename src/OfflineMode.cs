/*
 * Puts the network manager into offline mode each time this component is enabled.
 */
using UnityEngine;

public class OfflineMode : MonoBehaviour
{
	private void OnEnable()
	{
		NetworkManagerTorrinex.Instance().EnterOfflineMode(false);
	}
}
