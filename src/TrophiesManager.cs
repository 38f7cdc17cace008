/*
 * Tracks how many trophies the player has unlocked in a static counter. Awake loads the counter
 * from PlayerPrefs, using -1 when nothing is stored. It is written back on every unlock, on resume
 * and on quit. Unlocks are decided by comparing the saved high score with a list of score
 * thresholds.
 */
using UnityEngine;

public class TrophiesManager : MonoBehaviour {
	[SerializeField]
	private int[] trophyScoreReq;
	
	public static int trophyUnlocked;
	
	public static TrophiesManager trophiesManager;
	
	public static TrophiesManager Instance()
	{
		return trophiesManager;
	}

	public bool SubmitXP(int xp)
	{
		if(trophyUnlocked >= trophyScoreReq.Length-1)
		{
			return false;
		}
		
		bool notify = false;
		
		// Checks threshold i+1 while raising the counter. For example, with thresholds
		// [0,100,500], a counter of -1 and a high score of 150, indexes 0 and 1 pass and 500
		// fails, so the counter ends at 1 and true is returned.
		for(int i = trophyUnlocked; i < trophyScoreReq.Length-1; i++)
		{
			if(PlayerPrefs.GetInt("highScore", 0) >= trophyScoreReq[i+1])
			{
				trophyUnlocked++;
				notify = true;
				Save ();
			}
		}
		
		return notify;
	}
	
	public int GetTargetXP(int forTrophyLevel)
	{
		if(forTrophyLevel < 0 || forTrophyLevel >= trophyScoreReq.Length)
		{
			return -1;
		}
		return trophyScoreReq[forTrophyLevel];
	}
	
	public int GetCurrentTargetXP()
	{
		// Returns -1 once the last trophy is unlocked, because the index then falls past the
		// array.
		return GetTargetXP(trophyUnlocked+1);
	}

	void Awake()
	{
		trophiesManager = this;
		
		trophyUnlocked = PlayerPrefs.GetInt("trophyUnlocked", -1);
	}
	
	/// <summary>
	/// The parameter is true when pausing, so this only saves on resume.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
			return;
		
		Save ();
	}
	
	void OnApplicationQuit()
	{
		Save ();
	}
	
	private void Save()
	{
		PlayerPrefs.SetInt ("trophyUnlocked", trophyUnlocked);
		PlayerPrefs.Save();	
	}
}
