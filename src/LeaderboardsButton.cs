/*
 * Plays the menu sound, then opens the leaderboard UI, when clicked.
 */
using AppAdvisory.social;
using UnityEngine;

public class LeaderboardsButton : MonoBehaviour
{
	void Start ()
	{
		
	}

	public void OnClick()
    {
        SoundManager.PlaySound2D(GameSound.Menu_Switch);
        LeaderboardManager.ShowLeaderboardUI();
    }
	
}
