/*
 * Handles the choice to play or skip the tutorial. Playing starts it through the network manager.
 * Skipping marks it done and launches, which opens either the perk prompt or the matchmaking panel
 * depending on the flag set through MatchmakeOnLaunch.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TutBut : MonoBehaviour {
    [SerializeField]
    PerkPrompt perkPrompt;

	[SerializeField]
	private GameObject matchmakingPanel;

	private bool matchmakeOnLaunch;

	public void OnPressed(bool doTutorial)
	{
		if (doTutorial) {

			NetworkManagerTorrinex.Instance().DoTutorial(false);

            SoundManager.PlaySound2D(GameSound.Menu_TitleSound);
        }
		else
		{
            GameController.SetDoneTutorial();
			LaunchGame();
		}
	}

	public void MatchmakeOnLaunch(bool val)
	{
		matchmakeOnLaunch = val;
	}

	public void LaunchGame()
	{
		if (!matchmakeOnLaunch)
		{
			if (perkPrompt != null)
				perkPrompt.TryShowPerk(false);
		}
		else
		{
			if (matchmakingPanel != null)
				matchmakingPanel.SetActive(true);
		}
	}
}
