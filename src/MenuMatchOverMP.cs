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

	public void Populate(int place, int total)
	{
		this.place = place;
		placeText.text = string.Format("#{0}/{1}", place, total);
		if (place == 1)
		{
			MissionsManager.Instance().ProgressMissions(NetworkManagerTorrinex.IsInOfflineMode() ? MissionGoal.WIN_EASY + (int)GameController.difficulty : MissionGoal.WIN_ONLINE, 1);
		}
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
