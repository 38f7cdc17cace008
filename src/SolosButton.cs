/*
 * When enabled and server settings disallow team modes, clicks its own Button automatically.
 */
using UnityEngine;
using UnityEngine.UI;

public class SolosButton : MonoBehaviour {
	#region life cycle
	private void OnEnable()
	{
		if (!ServerSideSettings.CurrentSettings().allowTeamBasedModes)
		{
			GetComponent<Button>().onClick.Invoke();
		}
	}
	#endregion
}
