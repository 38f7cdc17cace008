using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The match-over menu: the player's place out of the players or teams in the match, the results
/// panel and its sound, and playing again.
/// </summary>
public class MenuMatchOverMP : Menu
{
	[SerializeField]
	private Text placeText;

	[SerializeField]
	private GameObject resultsPanel;

	[SerializeField]
	private Text killsText;

	[SerializeField]
	private Text coinsText;

	[SerializeField]
	private Text xpText;

	MatchManager rewardedMatch;

	static MenuMatchOverMP _instance;

	int place;

	protected override void Awake()
	{
		base.Awake();
		_instance = this;
	}

	public static MenuMatchOverMP Instance()
	{
		return _instance;
	}

	public override void OpenMenu()
	{
		base.OpenMenu();
		JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.DEATH);
	}

	/// <summary>
	/// The first call of a match also shows the kills, gives the coins (more with the coin upgrade)
	/// and XP of the place and kills, and counts the match in the player's stats and missions.
	/// </summary>
	public void Populate(int place, int total)
	{
		this.place = place;
		placeText.text = string.Format("#{0}/{1}", place, total);
		if (rewardedMatch == MatchManager.Instance())
		{
			return;
		}
		rewardedMatch = MatchManager.Instance();

		int kills = MatchManager.Instance().MyKills();
		int coins = Mathf.RoundToInt((total - place + 1 + 2 * kills) * (1f + 0.2f * GameController.coinMultLevel));
		int xp = 10 * (total - place) + 25 * kills;
		killsText.text = kills.ToString();
		coinsText.text = "+" + coins;
		xpText.text = "+" + xp;
		GameController.GetCoins(coins);
		if (xp > PlayerPrefs.GetInt("highScore", 0))
		{
			PlayerPrefs.SetInt("highScore", xp);
		}
		TrophiesManager.Instance().SubmitXP(xp);
		MissionsManager.Instance().ProgressMissions(MissionGoal.XP, xp);

		GameController.Stats stats = GameController.playerStats;
		if (NetworkManagerTorrinex.IsInOfflineMode())
		{
			stats.offlineMatches++;
			stats.offlineKills += kills;
			if (place == 1)
			{
				stats.offlineEasyWins += GameController.difficulty == Difficulty.EASY ? 1 : 0;
				stats.offlineMediumWins += GameController.difficulty == Difficulty.MEDIUM ? 1 : 0;
				stats.offlineHardWins += GameController.difficulty == Difficulty.HARD ? 1 : 0;
				stats.offlineProWins += GameController.difficulty == Difficulty.PRO ? 1 : 0;
			}
		}
		else
		{
			stats.onlineMatches++;
			stats.onlineKills += kills;
			stats.onlineFirstPlaces += place == 1 ? 1 : 0;
			stats.onlineSecondPlaces += place == 2 ? 1 : 0;
			stats.onlineThirdPlaces += place == 3 ? 1 : 0;
		}
		if (place == 1)
		{
			MissionsManager.Instance().ProgressMissions(NetworkManagerTorrinex.IsInOfflineMode() ? MissionGoal.WIN_EASY + (int)GameController.difficulty : MissionGoal.WIN_ONLINE, 1);
		}
		PlayerPrefs.SetString("playerStats", JsonUtility.ToJson(stats));
	}

	public void DoResultsMenu()
	{
		resultsPanel.SetActive(true);
	}

	public void ResultsSound()
	{
		SoundManager.PlaySound2D(place == 1 ? GameSound.Menu_Results_First : GameSound.Menu_Results_Regular);
	}

	public void PlayAgain(LobbyManager.GameLobby fromGameLobby, bool ignoreStealthMode)
	{
		SoundManager.PlaySound2D(GameSound.Menu_TitleSound);
		NetworkManagerTorrinex.Instance().JoinRandomGame(ignoreStealthMode, MatchmakingMode.FillRoom, fromGameLobby);
	}
}
