using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs one match through the states of MatchState: the start timer, then play with the players
/// and bots, the scoreboard of those still alive, the local player's end and the end of the match.
/// </summary>
public class MatchManager : Photon.PunBehaviour
{
	private static MatchManager instance;
	public static bool isInTutorial;

	public GameType gameType;
	protected bool matchStarted;
	protected int totalPlayers;
	private int totalTeams;
	private MatchState state = MatchState.PrePlay;
	private int numAiPlayers;
	private int placeAtDeath;
	private bool spectating;
	private List<NetworkedPlayer> networkedPlayers = new List<NetworkedPlayer>();
	private List<ScoreboardEntry> scores = new List<ScoreboardEntry>();

	public static MatchManager Instance()
	{
		return instance;
	}

	/// <summary>
	/// Seconds of the start countdown: short offline, longer online so that others can join.
	/// </summary>
	public static float StartTimerLength()
	{
		return NetworkManagerTorrinex.IsInOfflineMode() ? 5f : 20f;
	}

	public static int PlayersLeft()
	{
		return instance != null ? instance.RemainingPlayers() : 0;
	}

	protected virtual void Awake()
	{
		instance = this;
		isInTutorial = this is TutorialManager;
		gameType = GameController.SelectedGameType;
	}

	/// <summary>
	/// Every client creates its own player; the master runs the countdown and starts the match.
	/// </summary>
	protected virtual void Start()
	{
		Arena.Current().Initialize();
		if (PhotonNetwork.isMasterClient)
		{
			StartCoroutine(StartMatch(StartTimerLength(), StartTimerLength()));
		}
	}

	/// <summary>
	/// After the countdown, bots fill the room up to its size and everyone spawns.
	/// </summary>
	protected virtual IEnumerator StartMatch(float waitTime, float totalTime)
	{
		float endWait = Time.time + waitTime;
		while (Time.time < endWait)
		{
			UIManager.Instance().UpdateCountdownTimer(endWait - Time.time, totalTime);
			yield return null;
		}
		UIManager.Instance().UpdateCountdownTimer(0, totalTime);

		CreateAIs(PhotonNetwork.room.MaxPlayers - PhotonNetwork.room.PlayerCount, true);
		for (int i = 0; Arena.Current().SpawnAreaLoot(i); i++)
		{
		}
		// The new bots start (and hide until spawned) on the next frame; they spawn after it.
		yield return null;

		foreach (NetworkedPlayer nP in FindObjectsOfType<NetworkedPlayer>())
		{
			// Each starting pistol gets a hidden default pistol as its world counterpart, to drop when it is replaced.
			nP.photonView.RPC("EquipGunWithDescriptor", PhotonTargets.All, JsonUtility.ToJson(GunPickup.CreateDefault().gunDescriptor));
			nP.photonView.RPC("DoSpawn", nP is AIPlayer ? PhotonNetwork.masterClient : nP.photonView.owner);
		}

		totalPlayers = PhotonNetwork.room.PlayerCount + FindObjectsOfType<AIPlayer>().Length;
		matchStarted = true;
	}

	/// <summary>
	/// Once the local player is dead, a solo player (placed by those alive when it died) or a team
	/// with no one left gets the results and the match ends for them; a team player with living
	/// mates spectates them.
	/// </summary>
	protected virtual void Update()
	{
		if (state == MatchState.PrePlay && matchStarted)
		{
			state = MatchState.Play;
			totalTeams = CountTeams(ScoresList());
			UIManager.Instance().RefreshPlayerList(ScoresList());
		}

		NetworkedPlayer me = NetworkedPlayer.myPlayer;
		if (state == MatchState.Play && me != null && me.isDead)
		{
			List<NetworkedPlayer> mates = NetworkedPlayers().FindAll(p => p != me && p.IsAlive() && me.IsTeammate(p));
			if (mates.Count > 0)
			{
				if (!spectating)
				{
					spectating = true;
					UIManager.Instance().Spectate(mates);
				}
				return;
			}
			state = MatchState.LocalPostPlay;
			if (gameType == GameType.SOLO)
			{
				MenuMatchOverMP.Instance().Populate(placeAtDeath, TotalPlayers());
			}
			else
			{
				MenuMatchOverMP.Instance().Populate(RemainingTeams() + 1, Totalteams());
			}
			UIManager.Instance().HideGameplayUI();
			StartCoroutine(WaitThenEndMatch(3));
		}
	}

	private IEnumerator WaitThenEndMatch(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		EndMatch();
	}

	protected virtual void OnApplicationPause(bool pause)
	{
	}

	protected virtual void OnApplicationFocus(bool focus)
	{
	}

	/// <summary>
	/// Leaves the room and the arena for the results menu; a second call does nothing. From now on
	/// Play matchmakes instead of making the first game.
	/// </summary>
	public virtual void EndMatch()
	{
		if (state == MatchState.PostPlay)
		{
			return;
		}
		GameController.IncrementMatchRun();
		PlayerPrefs.SetInt("hasPlayedFirstGame", 1);
		Leave(MenuType.MP_MATCH_OVER);
	}

	/// <summary>
	/// Before the start: back to the start menu.
	/// </summary>
	public void LeaveEarly()
	{
		Leave(MenuType.START);
	}

	private void Leave(MenuType menu)
	{
		state = MatchState.PostPlay;
		PhotonNetwork.LeaveRoom();
		ObjectPoolManager.Instance.Purge();
		CleanUp();
		foreach (NetworkedPlayer np in FindObjectsOfType<NetworkedPlayer>())
		{
			Destroy(np.gameObject);
		}
		SceneManager.LoadScene("Empty");
		MenusManager.Instance().OpenMenu(menu);
	}

	public void CleanUp()
	{
		NetworkedPlayer.myPlayer = null;
		NetworkedPlayer.myTeam = -1;
		NetworkedPlayer.SetObserver(null);
		NetworkedPlayer.photonViewDictionary.Clear();
	}

	public virtual void OnAILeft(AIPlayer aiPlayer)
	{
		networkedPlayers.Remove(aiPlayer);
	}

	public void AddNetworkedPlayer(NetworkedPlayer player)
	{
		if (!networkedPlayers.Contains(player))
		{
			networkedPlayers.Add(player);
		}
	}

	/// <summary>
	/// Players whose objects are gone are dropped first.
	/// </summary>
	public List<NetworkedPlayer> NetworkedPlayers()
	{
		networkedPlayers.RemoveAll(p => p == null);
		return networkedPlayers;
	}

	public NetworkedPlayer GetNearestEnemy(NetworkedPlayer from)
	{
		NetworkedPlayer nearest = null;
		float nearestSqrDist = Mathf.Infinity;
		foreach (NetworkedPlayer player in NetworkedPlayers())
		{
			float sqrDist = (player.transform.position - from.transform.position).sqrMagnitude;
			if (player != from && player.IsAlive() && !from.IsTeammate(player) && sqrDist < nearestSqrDist)
			{
				nearest = player;
				nearestSqrDist = sqrDist;
			}
		}
		return nearest;
	}

	public bool MatchStarted()
	{
		return matchStarted;
	}

	public bool GameHasEnded()
	{
		return state >= MatchState.EndPlay;
	}

	public int NumAiPlayers()
	{
		return numAiPlayers;
	}

	public void CreateAIs(int count, bool start)
	{
		// In Duo and Squad the bots first fill the local player's team, then make teams of their own.
		int teamSize = gameType == GameType.DUO ? 2 : gameType == GameType.SQUAD ? 4 : 1;
		for (int i = 0; i < count; i++)
		{
			numAiPlayers++;
			NetworkedPlayer bot = AIPlayer.Create(start);
			if (bot != null && teamSize > 1)
			{
				bot.team = i < teamSize - 1 ? NetworkedPlayer.myTeam : 1000 + (i - teamSize + 1) / teamSize;
				photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, PhotonNetwork.player, bot.AiPhotonViewId(), bot.team, 0, 0);
			}
		}
	}

	public int TotalPlayers()
	{
		return matchStarted ? totalPlayers : scores.Count;
	}

	public int Totalteams()
	{
		return matchStarted ? totalTeams : CountTeams(scores);
	}

	public int RemainingPlayers()
	{
		return ScoresList().Count;
	}

	public int RemainingTeams()
	{
		return CountTeams(ScoresList());
	}

	private static int CountTeams(List<ScoreboardEntry> entries)
	{
		List<int> teams = new List<int>();
		foreach (ScoreboardEntry entry in entries)
		{
			if (!teams.Contains(entry.team))
			{
				teams.Add(entry.team);
			}
		}
		return teams.Count;
	}

	/// <summary>
	/// The entries of the players still alive.
	/// </summary>
	public List<ScoreboardEntry> ScoresList()
	{
		return scores.FindAll(s => s.deaths == 0);
	}

	public int MyKills()
	{
		return scores.Find(s => s.player == PhotonNetwork.player && s.aiPhotonViewId < 0).kills;
	}

	/// <summary>
	/// Adds the entry of (player, aiPhotonViewId) when new, sets its team and adds the kills and
	/// deaths; Remove marks the player dead. An AI's name is its object's, a human's its nickname.
	/// </summary>
	[PunRPC]
	protected void UpdateMatchScoreboard(int op, PhotonPlayer player, int aiPhotonViewId, int team, int kills, int deaths)
	{
		int index = scores.FindIndex(s => s.player == player && s.aiPhotonViewId == aiPhotonViewId);
		if (index < 0)
		{
			ScoreboardEntry added = new ScoreboardEntry();
			added.player = player;
			added.aiPhotonViewId = aiPhotonViewId;
			added.name = aiPhotonViewId >= 0 ? PhotonView.Find(aiPhotonViewId).name : player.NickName;
			scores.Add(added);
			index = scores.Count - 1;
		}
		ScoreboardEntry entry = scores[index];
		entry.team = team;
		entry.kills += kills;
		entry.deaths += deaths;
		if ((ScoreboardOp)op == ScoreboardOp.Remove && entry.deaths == 0)
		{
			entry.deaths = 1;
		}
		scores[index] = entry;
		if (player == PhotonNetwork.player && aiPhotonViewId < 0 && entry.deaths > 0)
		{
			placeAtDeath = ScoresList().Count + 1;
		}
		// The arrow at the screen's edge points at the living player with the most kills.
		ScoreboardEntry top = ScoresList().Find(s => s.kills > 0 && s.kills == ScoresList().Max(t => t.kills));
		PlayerIndicators.myPlayer = NetworkedPlayer.myPlayer;
		PlayerIndicators.topDog = top.kills > 0 ? NetworkedPlayers().Find(p => p.AiPhotonViewId() == top.aiPhotonViewId && (top.aiPhotonViewId >= 0 || p.photonView.owner == top.player)) : null;
		UIManager.Instance().RefreshPlayerList(ScoresList());
	}
}
