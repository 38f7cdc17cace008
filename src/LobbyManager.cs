/*
 * Runs party lobbies over Photon Chat: a lobby is a chat channel named by a seven-character id,
 * and each member publishes a JSON LobbyUpdateMessage there as a heartbeat. TryGameLobby ensures
 * chat is connected, CreateOrJoinGameLobby subscribes, and OnSubscribed builds the GameLobby,
 * which a two-second check holds in the connecting state. Update drives GameLobby.Service, which
 * counts down matchmaking once anyone is ready. At zero, the member whose id sorts first enters a
 * Photon room and broadcasts its name, and OnGetMessages hands that to the others so they follow.
 * While the app is paused, a background thread keeps the heartbeat going for up to 30 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using UnityEngine;

public class LobbyManager : Photon.PunBehaviour, IChatClientListener
{
	/// <summary>
	/// Set in Start, so Instance() returns null until Start has run.
	/// </summary>
	private static LobbyManager _instance = null;
	/// <summary>
	/// One-shot callback run by OnJoinedRoom through ConsumeOnJoinedGameAction; the matchmaking
	/// leader sets it so the room name is broadcast once the room has been entered.
	/// </summary>
	private static Action onJoinedGameAction = null;
	/// <summary>
	/// Pending work from TryGameLobby, run once either by OnConnected or by the two-second timeout,
	/// whichever comes first; both clear it so it cannot run twice.
	/// </summary>
	private Action onConnected = null;

	/// <summary>
	/// Lobby id and type remembered in OnJoinedRoom so TryRejoin can return the party to the same
	/// lobby after a game; TryGameLobby clears it.
	/// </summary>
	private string gameLobbyToRejoin = null;
	private GameType gameLobbyToRejoinType = GameType.COUNT;

	/// <summary>
	/// Returns true when the subscribed channel is the one it was waiting for, which tells
	/// OnSubscribed to drop it.
	/// </summary>
	public delegate bool onJoinedGameLobbyDelegate(string s);
	private onJoinedGameLobbyDelegate onJoinedGameLobby = null;

	/// <summary>
	/// Player ids the matchmaking leader expects to follow it into the room; set just before the
	/// leader creates or joins, and cleared when a room is joined or the lobby is left.
	/// </summary>
	public static string[] expectedUsers = null;

	///////////////////////////////////////////

	[System.Serializable]
	public class LobbyUpdateMessage
	{
		/// <summary>
		/// Lobby id, compared against GameLobby.id so that messages for other lobbies are ignored;
		/// the whole message is the JSON body each member publishes to the lobby channel.
		/// </summary>
		public string id; 
		public PlayerInfo playerInfo;
		public int capacity;
		/// <summary>
		/// Non-empty only in the leader's broadcast of the Photon room name; other members join
		/// that room when they see it.
		/// </summary>
		public string gameName;
		/// <summary>
		/// setInviteOnly and setBotsOnly mark a deliberate toggle; apart from the first message,
		/// receivers adopt inviteOnly or botsOnly only when the matching set flag is true.
		/// </summary>
		public bool setInviteOnly;
		public bool inviteOnly;
		public bool setBotsOnly;
		public bool botsOnly;
		/// <summary>
		/// COUNT means the sender gave no type, so receivers keep their own.
		/// </summary>
		public GameType gameType = GameType.COUNT;
	}
	////////
	[System.Serializable]
	public class PlayerInfo
	{
		public string id;
		public string name;
		public string headId;
		public string[] clothingIds;
		public bool ready;
		public bool away;
		/// <summary>
		/// Set only in the final message sent by Leave, asking the other members to drop this
		/// player.
		/// </summary>
		public bool remove;

		/// <summary>
		/// Private and not serialized, so an entry arriving in JSON starts at zero and must be
		/// touched before it is stored or it would expire at once.
		/// </summary>
		private float lastTouched;

		public void Touch() { lastTouched = Time.time; }
		/// <summary>
		/// A player counts as gone after more than three seconds without a heartbeat; with the
		/// one-second heartbeat, that allows about two missed messages.
		/// </summary>
		public bool Expired() { return (Time.time - lastTouched) > 3.0f; }
	}
	//////////////////////////////////////////
	[System.Serializable]
	public class GameLobbyInfo
	{
		/// <summary>
		/// Lobby summary handed to NetworkManagerTorrinex.UpdateStatus; occupancy is the current
		/// player count, and GameLobby leaves playerName null.
		/// </summary>
		public string playerName = null;
		public string id = null;
		public int capacity = 0;
		public int occupancy = 0;
		public GameType gameType = GameType.COUNT;
		public bool inviteOnly = false;
		public bool botsOnly = false;
		public GameLobbyInfo(string playerName, string id, GameType gameType, int capacity, int occupancy, bool inviteOnly, bool botsOnly)
        {
			this.playerName = playerName;
			this.id = id;
			this.gameType = gameType;
			this.capacity = capacity;
			this.occupancy = occupancy;
			this.inviteOnly = inviteOnly;
			this.botsOnly = botsOnly;
        }
	}
	//////////
	[System.Serializable]
	public class GameLobbyInvite
    {
		/// <summary>
		/// Private-message body of an invitation: the lobby id to join and the inviter's display
		/// name.
		/// </summary>
		public string id;
		public string displayName;
    }
	//////////
	public class GameLobby
	{
		/// <summary>
		/// Id of the chat channel this lobby lives on.
		/// </summary>
		public string id = null;
		public GameType gameType = GameType.COUNT;
		/// <summary>
		/// Default only; the constructor replaces it according to the game type, and incoming
		/// messages can overwrite it.
		/// </summary>
		public int capacity = 5;
		/// <summary>
		/// Members keyed by player id, built purely from received update messages.
		/// </summary>
		public Dictionary<string, PlayerInfo> players = new Dictionary<string, PlayerInfo>();
		public bool ready = false;
		public bool away = false;
		/// <summary>
		/// True from construction until the join check in CreateOrJoinGameLobby passes; while it is
		/// set, no heartbeat is sent, no one is culled, matchmaking stays off and the menu gets no
		/// state changes.
		/// </summary>
		public bool connecting = false;

		public bool matchmaking = false;
		/// <summary>
		/// True when every present (non-away) player is ready, which shortens the countdown from 30
		/// to 5 seconds.
		/// </summary>
		public bool fastMatchmake = false;
		public float matchmakingCountdown = 0.0f;
		/// <summary>
		/// Set when the countdown reaches zero and never cleared here, so Service runs the leader
		/// pick once and then stops counting.
		/// </summary>
		public bool joining = false;

		public bool inviteOnly = false;
		public bool botsOnly = false;

		/// <summary>
		/// This player's own id, sent as playerInfo.id in outgoing messages and used to pick the
		/// leader.
		/// </summary>
		public string friendId = null;
		public string headId = null;
		public string[] clothingIds = null;

		private IGameLobbyListener gameLobbyMenu = null;

		/// <summary>
		/// One message object, reused by every SendUpdateMessage call and rewritten in full each
		/// time.
		/// </summary>
		private LobbyUpdateMessage status = new LobbyUpdateMessage();

		/// <summary>
		/// False until the first message has been processed, so the first heartbeat seeds
		/// inviteOnly and botsOnly even without a set flag.
		/// </summary>
		private bool inviteOnlySet = false;
		private bool botsOnlySet = false;

		private float nextPeriodicUpdate = 0.0f;
		private float nextPlayerCull = 0.0f;

		private const float updatePeriod = 1.0f;
		private const float cullPeriod = 1.0f;

		/// <summary>
		/// Previous-frame values, used to detect the frames where matchmaking or joining starts or
		/// stops.
		/// </summary>
		private bool wasMatchmaking = false;
		private bool wasJoining = false;

		public GameLobby(string id, GameType gameType, IGameLobbyListener gameLobbyMenu)
        {
			this.id = id;
			this.connecting = true;
			this.gameType = gameType;
			// Example: DUO gives capacity 2, SQUAD gives 4, and any other type gives the
			// server-side maximum.
			switch (gameType)
            {
				case GameType.DUO: {
					this.capacity = 2;
					break;
                }
				case GameType.SQUAD: {
					this.capacity = 4;
					break;
                }
				default: {
					this.capacity = ServerSideSettings.CurrentSettings().MaxGameLobbyCapacity();
					break;
                }
            }
			this.gameLobbyMenu = gameLobbyMenu;
        }

		/// <summary>
		/// A lobby counts as full once its player count has reached capacity.
		/// </summary>
		public bool IsFull()
        {
			if (players.Count >= capacity)
				return true;
			return false;
        }

		/// <summary>
		/// Applies one member's heartbeat to the local view of the lobby, recomputes whether
		/// matchmaking should run, and reports any change to NetworkManagerTorrinex and the menu.
		/// </summary>
		public void ProcessUpdateMessage(LobbyUpdateMessage msg)
        {
			if (!String.Equals(id, msg.id))
				return;
			// A game name from another player means the leader has entered a room, so this member
			// follows it; our own broadcast falls through to normal processing.
			if (!string.IsNullOrEmpty(msg.gameName) && !String.Equals(msg.playerInfo.id, friendId))
            {
				// Player is attempting to join a game, this game is about to disband.
				NetworkManagerTorrinex.Instance().JoinGame(msg.gameName, false, true, this);
				return;
            }
			bool changed = false;
			// Removal counts as a change even when the player was not listed.
			if (msg.playerInfo.remove)
            {
				if (players.ContainsKey(msg.playerInfo.id))
					players.Remove(msg.playerInfo.id);
				changed = true;
            }
            else
            {
				// Capacity is taken from whichever member sent last.
				if (capacity != msg.capacity)
				{
					capacity = msg.capacity;
					changed = true;
				}
				if (!players.ContainsKey(msg.playerInfo.id))
				{
					msg.playerInfo.Touch();
					players.Add(msg.playerInfo.id, msg.playerInfo);
					changed = true;
				}
				else if (players[msg.playerInfo.id].ready != msg.playerInfo.ready || players[msg.playerInfo.id].away != msg.playerInfo.away)
				{
					msg.playerInfo.Touch();
					players[msg.playerInfo.id] = msg.playerInfo;
					changed = true;
				}
				else
                {
					players[msg.playerInfo.id].Touch();
                }
			}
			// Example: A ready, B ready and C away give anyReady true and fastMatchmake true (5 s
			// countdown). A ready and B neither ready nor away give anyReady true and
			// fastMatchmake false (30 s). Away players never affect either flag.
			bool anyReady = false;
			this.fastMatchmake = true;
			foreach (PlayerInfo playerInfo in players.Values)
            {
				if (playerInfo.ready && !playerInfo.away)
					anyReady = true;
				else if (!playerInfo.ready && !playerInfo.away)
					this.fastMatchmake = false;
				// Once some player is ready and some other is not, neither flag can change any
				// more.
				if (anyReady && !this.fastMatchmake)
					break; 
            }

			// An empty player list gives anyReady false anyway. connecting blocks matchmaking
			// until the join check has finished.
			if (players.Count == 0 || connecting)
				anyReady = false;
			matchmaking = anyReady;
			// Heartbeats carry set flags of false unless a toggle sent them, so local values
			// survive ordinary heartbeats; only an explicit toggle from any member, or the first
			// message, overwrites them.
			if (msg.setInviteOnly || !inviteOnlySet)
            {
				inviteOnly = msg.inviteOnly;
				changed = true;
				inviteOnlySet = true;
            }
			if (msg.setBotsOnly || !botsOnlySet)
			{
				botsOnly = msg.botsOnly;
				changed = true;
				botsOnlySet = true;
			}
			if (msg.gameType != GameType.COUNT && msg.gameType != gameType)
            {
				gameType = msg.gameType;
				changed = true;
            }
			if (changed) 
            {
				// bubble this info up to the wizard, who will update the status of this player.
				GameLobbyInfo info = new GameLobbyInfo(null, this.id, this.gameType, this.capacity, players.Count, inviteOnly, botsOnly);
				NetworkManagerTorrinex.Instance().UpdateStatus(info);

				// notify UI here, except do not notify if we are still connecting, because we have the lobby status, 
				// but we don't have the complete lobby set yet. 
				if (gameLobbyMenu != null && !connecting)
					gameLobbyMenu.OnGameLobbyStateChanged(this);
            }
        }

		public void ForceLobbyStateChanged()
        {
			// notify UI here, except do not notify if we are still connecting, because we have the lobby status, 
			// but we don't have the complete lobby set yet. 
			if (gameLobbyMenu != null && !connecting)
				gameLobbyMenu.OnGameLobbyStateChanged(this);

		}

		/// <summary>
		/// Shows a chat line only when the sender is a listed player, with a flag set when the
		/// sender's id equals friendId; messages from unknown ids are dropped.
		/// </summary>
		public void ProcessChatMessage(string sender, string msg)
        {
			if (gameLobbyMenu != null)
            {
				string senderName = null;
				bool senderIsFriend = false;
				foreach (PlayerInfo player in players.Values)
                {
					if (String.Equals(player.id, sender))
                    {
						senderName = player.name;
						if (String.Equals(player.id, this.friendId))
							senderIsFriend = true;
						break;
                    }
                }
				if (!String.IsNullOrEmpty(senderName))
					gameLobbyMenu.OnGameLobbyChatMessage(senderName, msg, senderIsFriend);
            }
        }

		/// <summary>
		/// Called each frame from LobbyManager.Update. Once connected, it sends the heartbeat and
		/// culls stale players about once a second. It then advances the matchmaking countdown or,
		/// on the first frame of joining, decides who enters the room.
		/// </summary>
		public void Service()
        {
			if (!connecting)
            {
				if (Time.time > nextPeriodicUpdate)
					SendUpdateMessage(); // send a periodic update, this is the heartbeat. 
				if (Time.time > nextPlayerCull)
					CullPlayers(); 
			}
			if (!joining)
            {
				if (matchmaking)
				{
					if (!wasMatchmaking) // came into matchmaking, start a countdown
						matchmakingCountdown = fastMatchmake ? 5.0f: 30.0f;
					else
                    {
						// Clamping lets the countdown drop when the lobby turns fast: with 12 s
						// left and everyone becoming ready, it jumps to 5 s. Max keeps it from
						// going below zero, so the equality test below can fire.
						matchmakingCountdown = Mathf.Min(matchmakingCountdown, (fastMatchmake ? 5.0f : 30.0f));
						matchmakingCountdown = Mathf.Max(0.0f, matchmakingCountdown - Time.deltaTime);
                    }
					if (matchmakingCountdown == 0.0f) // timer has elapsed, time to find a game! 
						joining = true;
					if (gameLobbyMenu != null)
						gameLobbyMenu.OnGameLobbyMatchmakingChanged(this);
					// Returning here skips the wasJoining update, so on the next frame joining is
					// true and wasJoining is still false, which runs the leader pick exactly once.
					if (joining)
						return;
				}
				else
                {
					if (wasMatchmaking) // came out of matchmaking, notify
						if (gameLobbyMenu != null)
							gameLobbyMenu.OnGameLobbyMatchmakingChanged(this);
				}
				wasMatchmaking = matchmaking;
            }
			else
            {
				if (!wasJoining)
                {
					// pick the first player alphabetically to create the game. 
					string firstPlayer = this.friendId;
					List<string> otherPlayers = new List<string>();
					foreach (string playerId in players.Keys)
                    {
						if (String.Compare(this.friendId, playerId) > 0)
							firstPlayer = playerId;
						if (!String.Equals(this.friendId, playerId))
							otherPlayers.Add(playerId);
                    }
					// Non-leaders do nothing here; they wait for the leader's gameName message,
					// which ProcessUpdateMessage handles.
					if (String.Equals(firstPlayer, this.friendId))
					{
						// we are the first player found alphabetically.
						LobbyManager.SetExpectedUsers(otherPlayers.ToArray());
						LobbyManager.SetOnJoinedGameAction(() =>
						{
							// this is called when we're done creating or joining the game, 
							// let everyone know the game name.
							SendUpdateMessage(false, PhotonNetwork.room.Name);
						});
						// Bots-only lobbies create a new game; the others join a random game with
						// serial matching.
						if (botsOnly)
							NetworkManagerTorrinex.Instance().CreateGame(true, this);
						else
							NetworkManagerTorrinex.Instance().JoinRandomGame(false, MatchmakingMode.SerialMatching, this);
					}
				}
            }
			wasJoining = joining;
        }

		/// <summary>
		/// Sends the new state immediately rather than waiting for the next heartbeat, and returns
		/// whether the publish succeeded.
		/// </summary>
		public bool Ready(bool ready)
		{
			this.ready = ready;
			return SendUpdateMessage();
		}

		/// <summary>
		/// Away and Back both clear ready, so a returning player must ready up again.
		/// </summary>
		public bool Away()
        {
			this.away = true;
			this.ready = false;
			return SendUpdateMessage();
        }

		public bool Back()
        {
			this.away = false;
			this.ready = false;
			return SendUpdateMessage(); 
        }

		/// <summary>
		/// Sends a final message with remove set, so the other members drop this player at once
		/// instead of waiting for the three-second expiry.
		/// </summary>
		public void Leave()
		{
			SendUpdateMessage(true);
		}

		/// <summary>
		/// Removes at most one expired player per call, so several stale players take one cull
		/// period each.
		/// </summary>
		private void CullPlayers()
        {
			string playerId = string.Empty;
			
			foreach(KeyValuePair<string, PlayerInfo> kvp in players)
            {
				if (kvp.Key != null && kvp.Value.Expired())
                {
					playerId = kvp.Key;
					break; 
                }
            }

			if (!string.IsNullOrEmpty(playerId))
            {
				players.Remove(playerId);
				GameLobbyInfo info = new GameLobbyInfo(null, id, gameType, capacity, players.Count, inviteOnly, botsOnly);
				NetworkManagerTorrinex.Instance().UpdateStatus(info);

				// notify UI here, except do not notify if we are still connecting, because we have the lobby status, 
				// but we don't have the complete lobby set yet. 
				if (gameLobbyMenu != null && !connecting)
					gameLobbyMenu.OnGameLobbyStateChanged(this);
			}

			// Rescheduled whether or not anyone was removed.
			nextPlayerCull = Time.time + cullPeriod;
		}

		/// <summary>
		/// Rewrites the shared status object from this lobby's current fields and publishes it as
		/// JSON on the lobby channel, returning what PublishMessage returns. It is also called from
		/// the background thread while the app is paused.
		/// </summary>
		public bool SendUpdateMessage(bool remove = false, string gameName = null, bool setInviteOnly = false, bool setBotsOnly = false)
		{
			status.gameName = gameName;
			status.gameType = gameType;
			status.id = this.id;
			status.capacity = this.capacity;
			if (status.playerInfo == null)
				status.playerInfo = new PlayerInfo();
			status.playerInfo.id = this.friendId;
			status.playerInfo.name = PhotonNetwork.player.NickName;
			status.playerInfo.headId = this.headId;
			status.playerInfo.clothingIds = this.clothingIds;
			status.playerInfo.ready = ready;
			status.playerInfo.away = away;
			status.playerInfo.remove = remove;
			status.setInviteOnly = setInviteOnly;
			status.setBotsOnly = setBotsOnly;
			status.inviteOnly = inviteOnly;
			status.botsOnly = botsOnly;
			// Only main-thread calls push back the heartbeat timer, so sends from
			// DoBackgroundUpdate leave Service's schedule alone.
			if (Thread.CurrentThread == LobbyManager.mainThread)
				nextPeriodicUpdate = Time.time + updatePeriod;
			return NetworkManagerTorrinex.Instance().PublishMessage(id, JsonUtility.ToJson(status));
		}

		/// <summary>
		/// The flipped value is sent with setInviteOnly true, so every receiver adopts it instead
		/// of keeping its own.
		/// </summary>
		public void ToggleInviteOnly()
        {
			inviteOnly = !inviteOnly;
			SendUpdateMessage(false, null, true, false);
        }

		public void ToggleBotsOnly()
        {
			botsOnly = !botsOnly;
			SendUpdateMessage(false, null, false, true);
		}
	}

	/// <summary>
	/// True only when we are in a lobby and the friend is online with lobby info whose id matches
	/// ours.
	/// </summary>
	public bool InMyLobby(NetworkManagerTorrinex.FriendStatus friendStatus)
    {
		if (currentGameLobby == null || friendStatus == null || friendStatus.gameLobbyInfo == null)
			return false;
		if (!friendStatus.isOnline)
			return false;
		return String.Equals(currentGameLobby.id, friendStatus.gameLobbyInfo.id);
    }

	public static void SetOnJoinedGameAction(Action action)
    {
		LobbyManager.onJoinedGameAction = action;
    }

	/// <summary>
	/// Runs the stored action at most once; the slot is cleared even when it was already null.
	/// </summary>
	public static void ConsumeOnJoinedGameAction()
    {
		if (LobbyManager.onJoinedGameAction != null)
			LobbyManager.onJoinedGameAction();
		LobbyManager.onJoinedGameAction = null;
    }

	public static void SetExpectedUsers(string[] expectedUsers)
    {
		LobbyManager.expectedUsers = expectedUsers;
    }

	public static void ClearExpectedUsers()
    {
		LobbyManager.expectedUsers = null;
    }

	/////////////////////////////////////////////////

	[SerializeField]
	GameLobbyMenu gameLobbyMenu = null;
	GameLobby currentGameLobby = null;

	/// <summary>
	/// Survives scene loads, and registers itself both as the static instance and on
	/// NetworkManagerTorrinex.
	/// </summary>
	private void Start()
	{
		DontDestroyOnLoad(gameObject);
		NetworkManagerTorrinex.Instance().lobbyManager = this;
		LobbyManager._instance = this;
	}

	private void Update()
    {
		if (currentGameLobby != null)
			currentGameLobby.Service();
    }

	public static LobbyManager Instance()
	{
		return LobbyManager._instance;
	}

	public void TryRejoin()
    {
		if (!string.IsNullOrEmpty(gameLobbyToRejoin))
		{
			TryGameLobby(gameLobbyToRejoin, false, this.gameLobbyToRejoinType);
		}
	}

	public void CreateSolosLobby()
    {
		TryGameLobby(null, false, GameType.SOLO);
	}
	public void CreateDuosLobby()
	{
		TryGameLobby(null, false, GameType.DUO);
	}
	public void CreateSquadsLobby()
	{
		TryGameLobby(null, false, GameType.SQUAD);
	}

	/// <summary>
	/// Entry point for opening a lobby; a null id makes CreateOrJoinGameLobby generate a new one.
	/// It works only from the START or CHARACTER menu, and it shows the lobby menu in its
	/// connecting state before chat is ready.
	/// </summary>
	public void TryGameLobby(string id=null, bool leaveIfEmpty=false, GameType gameType = GameType.COUNT)
	{
		switch (MenusManager.Instance().GetCurMenuType())
		{
			case MenuType.START:
				// no need to close start, keep on top of it!
				break;
			case MenuType.CHARACTER:
				// close character and open start!
				MenusManager.Instance().OpenMenu(MenuType.START);
				break;
			default:
				// not available from other menus
				return;
		}
		gameLobbyToRejoin = null;
		gameLobbyMenu.OnGameLobbyShow();
		gameLobbyMenu.OnGameLobbyConnecting();
		gameLobbyMenu.OnGameLobbyMatchmakingChanged(null);
		onConnected = () =>
		{
			CreateOrJoinGameLobby(id, leaveIfEmpty, gameType);
		};
		// If chat connects within two seconds, OnConnected normally runs and clears the pending
		// action first, so the timeout's null check prevents a second run; if chat is still down
		// at two seconds, the action is dropped and the menu shows a failure.
		if (NetworkManagerTorrinex.Instance().CanChat())
		{
			onConnected();
			onConnected = null;
		}
		else
		{
			NetworkManagerTorrinex.Instance().Connect_Chat(); // async...
			StartCoroutine(Timeout(2.0f, () => {
				if (NetworkManagerTorrinex.Instance().CanChat())
				{
					if (onConnected!=null)
						onConnected();
					onConnected = null;
				}
				else
				{
					onConnected = null;
					gameLobbyMenu.OnGameLobbyFailed(Localizer.String("gr_297", false));
				}
			}));
		}
	}

	/// <summary>
	/// Announces removal, forgets the lobby, unsubscribes from all lobby channels, hides the menu
	/// and clears the advertised status. With no current lobby, it only does the last three.
	/// </summary>
	public void LeaveGameLobby(bool andMatchmaking)
	{
		ClearExpectedUsers();
		if (currentGameLobby != null)
			currentGameLobby.Leave();
		currentGameLobby = null;
		NetworkManagerTorrinex.Instance().LeaveAllGameLobbies();
		gameLobbyMenu.OnGameLobbyHide(andMatchmaking);
     	NetworkManagerTorrinex.Instance().UpdateStatus(null); 
	}

	public void ReadyUnready()
	{
		if (currentGameLobby != null)
		{
			// Toggles ready and broadcasts it right away.
			currentGameLobby.Ready(!currentGameLobby.ready);
		}
	}

	public void ToggleInviteOnly()
    {
		if (currentGameLobby != null)
		{
			currentGameLobby.ToggleInviteOnly();
		}
	}

	public void ToggleBotsOnly()
	{
		if (currentGameLobby != null)
		{
			currentGameLobby.ToggleBotsOnly();
		}
	}

	IEnumerator Timeout(float waitTime, Action action)
	{
		yield return new WaitForSeconds(waitTime);
		if (action != null)
			action();
	}

	public delegate bool Check();

	/// <summary>
	/// Runs check at once and then every period seconds until totalTime passes, stopping without
	/// success as soon as check returns false or is null. After the time is up, check runs once
	/// more, and success fires only if it still passes. Example with 2.0 and 0.5: checks near 0,
	/// 0.5, 1.0 and 1.5 s, then a final check.
	/// </summary>
	IEnumerator PeriodicCheck(float totalTime, float period, Check check, Action success)
    {
		float timeout = Time.time + totalTime;
		while (Time.time < timeout)
		{
			if (check == null || check() == false)
				yield break;
			yield return new WaitForSeconds(period);
		}
		if (check != null && check() && success != null)
			success();
    }

	/// <summary>
	/// Leaves any lobby channels, then subscribes to this one; the GameLobby is built only when
	/// OnSubscribed reports success for this exact id.
	/// </summary>
	public void CreateOrJoinGameLobby(string id, bool leaveIfEmpty, GameType gameType = GameType.COUNT)
	{
		if (string.IsNullOrEmpty(id))
			id = CreateGameLobbyId();

		NetworkManagerTorrinex.Instance().LeaveAllGameLobbies();
		onJoinedGameLobby = s =>
        {
			if (String.Equals(s, id))
            {
				currentGameLobby = new GameLobby(s, gameType, gameLobbyMenu);
				// Our own id and cosmetic choices come from PlayerPrefs and go out in every update
				// message; missing clothing keys become empty strings.
				currentGameLobby.friendId = PlayerPrefs.GetString("friendId");
				currentGameLobby.headId = PlayerPrefs.GetString("selectedHead");
                currentGameLobby.clothingIds = new string[] {
                        PlayerPrefs.GetString("selectedClothing_Head", string.Empty),
                        PlayerPrefs.GetString("selectedClothing_Face", string.Empty),
                        PlayerPrefs.GetString("selectedClothing_Torso", string.Empty),
                        PlayerPrefs.GetString("selectedClothing_Legs", string.Empty),
                        PlayerPrefs.GetString("selectedClothing_Feet", string.Empty)
                };
				// For two seconds the lobby collects heartbeats while connecting, and the join
				// fails if the lobby fills up or disappears. Since we send nothing while
				// connecting, a full list means the lobby had no room for us.
				StartCoroutine(PeriodicCheck(2.0f, 0.5f, () =>
                {
					if (currentGameLobby == null || currentGameLobby.IsFull())
                    {
						NetworkManagerTorrinex.Instance().LeaveAllGameLobbies();
						GameController.SelectedGameType = GameType.SOLO;
						currentGameLobby = null;
						gameLobbyMenu.OnGameLobbyFailed(Localizer.String("gr_298", false));
						return false;
					}
					return true;
				}, () => {
					if (currentGameLobby != null)
					{
						// leaveIfEmpty rejects a lobby in which no one was heard during the check.
						if (leaveIfEmpty && currentGameLobby.players.Count == 0)
						{
							NetworkManagerTorrinex.Instance().LeaveAllGameLobbies();
							currentGameLobby = null;
							GameController.SelectedGameType = GameType.SOLO;
							gameLobbyMenu.OnGameLobbyFailed(Localizer.String("gr_299", false));
						}
						else
						{
							gameLobbyMenu.OnGameLobbyConnected();
							GameController.SelectedGameType = currentGameLobby.gameType;
							// Clearing connecting first lets the Ready call's message and later
							// heartbeats go out, and re-enables menu updates.
							currentGameLobby.connecting = false;
							currentGameLobby.Ready(false); // kind of a weird hack, but if we're already ready, the ready state 
														   // won't get picked up by other clients. This call pushes us arrive at 
														   // ready from unready. There doesn't seem to be a good way to call SendUpdate
														   // from outside this module. 
						}
					}
					else
					{
						NetworkManagerTorrinex.Instance().LeaveAllGameLobbies();
					}
				}));
				// true makes OnSubscribed clear onJoinedGameLobby; other channels leave it
				// waiting.
				return true;
			}
			return false;
		};

		NetworkManagerTorrinex.Instance().JoinGameLobby(id);
		StartCoroutine(Timeout(2.0f, () =>
		{
			if (!NetworkManagerTorrinex.Instance().IsInGameLobby(id))
			{
			}
		}));
	}

	const string idLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ";
	const string idNumbers = "23456789"; // we don't use the number 1 because on some fonts, it looks like l or I
	const int idLength = 7;
	public string CreateGameLobbyId()
    {
		string id = string.Empty;
		for (int i = 0; i < idLength; i++)
        {
			if (i == 2 || i == 6)
				id += idNumbers[UnityEngine.Random.Range(0, idNumbers.Length)];
            else 
				id += idLetters[UnityEngine.Random.Range(0, idLetters.Length)];
        }
		return id;
    }

	/// <summary>
	/// Letters from the set are upper-cased, digits 2 to 9 pass through, and anything else becomes
	/// the null character. Position is not checked here; IsValidGameLobbyId checks it.
	/// </summary>
	public char FilterGameLobbyIdInput(char inputChar)
    {
		if (idLetters.Contains(Char.ToUpper(inputChar).ToString()))
			return Char.ToUpper(inputChar);
		else if (idNumbers.Contains(inputChar.ToString()))
			return inputChar;
		return '\0';
    }

	/// <summary>
	/// Case-sensitive: lowercase letters fail, whereas FilterGameLobbyIdInput upper-cases them.
	/// </summary>
	public bool IsValidGameLobbyId(string id)
    {
		if (string.IsNullOrEmpty(id) || id.Length != idLength)
			return false;
		for (int i = 0; i < idLength; i++)
        {
			if (i == 2 || i == 6)
            {
				if (!idNumbers.Contains(id[i].ToString()))
					return false; 
            }
            else
            {
				if (!idLetters.Contains(id[i].ToString()))
					return false;
            }
        }
		return true;
    }

    public bool InviteOnly()
    {
		if (currentGameLobby == null)
			return false;
		return currentGameLobby.inviteOnly;
    }

	/// <summary>
	/// Sends the current lobby id and our PlayerPrefs name as a JSON private message; does nothing
	/// outside a lobby.
	/// </summary>
	public void InviteFriend(string friendId)
    {
		if (currentGameLobby != null)
        {
			GameLobbyInvite invite = new GameLobbyInvite();
			invite.id = currentGameLobby.id;
			invite.displayName = PlayerPrefs.GetString("playerName");
			NetworkManagerTorrinex.Instance().SendPrivateMessage(friendId, JsonUtility.ToJson(invite));
        }
    }

	/// <summary>
	/// On entering a Photon room, runs the leader's pending broadcast, remembers the lobby for
	/// TryRejoin, and schedules leaving the lobby five seconds later.
	/// </summary>
	public override void OnJoinedRoom()
	{
		ConsumeOnJoinedGameAction();
		if (currentGameLobby != null)
		{
			this.gameLobbyToRejoin = currentGameLobby.id;
			this.gameLobbyToRejoinType = currentGameLobby.gameType;
		}
		else
		{
			this.gameLobbyToRejoin = null;
		}

		leaveJob = new Job(WaitThenLeave(5.0f), true);
		ClearExpectedUsers();
	}

	Job leaveJob = null; 

	/// <summary>
	/// Cancels the delayed leave and leaves the lobby immediately.
	/// </summary>
	public override void OnLeftRoom()
	{
		if (leaveJob != null)
			leaveJob.Kill();
		leaveJob = null;
		LeaveGameLobby(true);
	}

	IEnumerator WaitThenLeave(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		LeaveGameLobby(true);
	}

	public void DebugReturn(ExitGames.Client.Photon.DebugLevel debugLevel, string message) { }

	public void OnChatStateChange(ExitGames.Client.Photon.Chat.ChatState state) { }

	/// <summary>
	/// Invitations prompt only while we are not in a lobby; otherwise they are ignored.
	/// </summary>
	private void ProcessInvite(GameLobbyInvite invite)
    {
		if (currentGameLobby == null)
        {
			// create temporary friendstatus for prompt in the future, this is all we really need.
			NetworkManagerTorrinex.FriendStatus dummy = new NetworkManagerTorrinex.FriendStatus(true, null, invite.displayName, null, null, false, string.Empty);
			dummy.gameLobbyInfo =  new LobbyManager.GameLobbyInfo(invite.displayName, invite.id, GameType.COUNT, 0, 0, false, false);
			JoinGamePromptController.Instance().DoFriendPrompt(dummy, invite.id);
        }
    }

	/// <summary>
	/// Any private message that is not a string or not valid invite JSON is swallowed, and nothing
	/// is processed in offline mode.
	/// </summary>
	public void OnPrivateMessage(string sender, object message, string channelName) 
	{
		if (NetworkManagerTorrinex.IsInOfflineMode() || PhotonNetwork.offlineMode)
			return;
		try
        {
			GameLobbyInvite invite = JsonUtility.FromJson<GameLobbyInvite>((string)message);
			if (invite != null)
				this.ProcessInvite(invite);
		}
		catch
		{ 

        }
	}

	public void OnStatusUpdate(string user, int status, bool gotMessage, object message) { }

	/// <summary>
	/// Chat connection callback; runs TryGameLobby's pending action once.
	/// </summary>
	public void OnConnected()
	{
		if (onConnected != null)
			onConnected();
		onConnected = null;
	}

	// Just in case. 
	public void OnDisconnected()
	{
		// Drops the lobby and reports a failure, using the timeout message when the background
		// heartbeat gave up while the app was paused; timedOut is then reset for the next pause.
		if (currentGameLobby != null)
			currentGameLobby.Leave();
		currentGameLobby = null;
		NetworkManagerTorrinex.Instance().LeaveAllGameLobbies();
		gameLobbyMenu.OnGameLobbyFailed(Localizer.String(timedOut ? "gr_300" : "gr_297", false));
		timedOut = false;
	}

	/// <summary>
	/// channels and results are parallel arrays; only successful subscriptions are offered to the
	/// pending join callback.
	/// </summary>
	public void OnSubscribed(string[] channels, bool[] results) 
	{
		for(int i = 0; i < channels.Length; i++)
        {
			if (results[i] && onJoinedGameLobby != null)
				if (onJoinedGameLobby(channels[i]))
					onJoinedGameLobby = null;
        }
	}
	
	/// <summary>
	/// Forgets the current lobby when its channel is unsubscribed, which stops Update from
	/// servicing it.
	/// </summary>
	public void OnUnsubscribed(string[] channels) 
	{
		if (currentGameLobby != null)
        {
			foreach (string channel in channels)
            {
				if (String.Equals(channel, currentGameLobby.id))
					currentGameLobby = null;
            }
        }
    }
	
	/// <summary>
	/// Each message on the current lobby's channel is tried as LobbyUpdateMessage JSON; plain chat
	/// text fails to parse and is passed on as a chat line instead.
	/// </summary>
	public void OnGetMessages(string channelName, string[] senders, object[] messages) 
	{
		if (currentGameLobby != null && String.Equals(channelName, currentGameLobby.id))
        {
			LobbyUpdateMessage msg = null;
			for (int i = 0; i < senders.Length; i++)
            {
				try
				{
					msg = JsonUtility.FromJson<LobbyUpdateMessage>((string)messages[i]);
				}
				catch
                {
					msg = null;
                }
				if (msg != null)
                {
					currentGameLobby.ProcessUpdateMessage(msg);
                }
				else
                {
					currentGameLobby.ProcessChatMessage(senders[i], (string)messages[i]);
                }
				msg = null;
            }
        }
	}

	/// <summary>
	/// Measures time spent paused; it is started on pause and stopped on resume, which ends
	/// background heartbeats after 30 seconds in the background.
	/// </summary>
	private static System.Diagnostics.Stopwatch timerToStopUpdatesInBackground = null;

	/// <summary>
	/// Recorded on each pause or focus change, so that SendUpdateMessage can tell main-thread calls
	/// from background ones.
	/// </summary>
	static Thread mainThread = null;
	/// <summary>
	/// Id of the running background-call task; zero means none is running.
	/// </summary>
	byte backgroundUpdateThreadId = 0;

	/// <summary>
	/// Set by the background thread when the 30 seconds run out, and checked on resume to report a
	/// disconnect.
	/// </summary>
	bool timedOut = false;

	/// <summary>
	/// Marks the player away or back and restarts the pause timer. It stops any running background
	/// task first and starts a new one only on pause. Resuming after a timeout reports a
	/// disconnect, and in that case no Back message is sent.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		LobbyManager.mainThread = Thread.CurrentThread; 
		if (currentGameLobby != null)
		{
			if (pause)
				currentGameLobby.Away();
			else if (!timedOut)
				currentGameLobby.Back();
		}
		if (LobbyManager.timerToStopUpdatesInBackground == null)
			LobbyManager.timerToStopUpdatesInBackground = new System.Diagnostics.Stopwatch();
		LobbyManager.timerToStopUpdatesInBackground.Reset();
		if (pause)
			LobbyManager.timerToStopUpdatesInBackground.Start();
		else
			LobbyManager.timerToStopUpdatesInBackground.Stop();

		if (this.backgroundUpdateThreadId != 0)
		{
			ExitGames.Client.Photon.SupportClass.StopBackgroundCalls(backgroundUpdateThreadId);
			this.backgroundUpdateThreadId = 0;
		}

		if (pause)
		{
			// Calls DoBackgroundUpdate every 1000 ms until it returns false.
			this.backgroundUpdateThreadId = ExitGames.Client.Photon.SupportClass.StartBackgroundCalls(DoBackgroundUpdate, 1000 /*interval*/, "LobbyManager Update Thread");
			timedOut = false;
		}
        else
        {
			if (timedOut)
				OnDisconnected();
        }
	}

	/// <summary>
	/// Keeps this player alive in the lobby while paused by sending a heartbeat. It returns false
	/// when no lobby exists, when the publish fails or after 30 seconds, which ends the background
	/// calls.
	/// </summary>
	private bool DoBackgroundUpdate()
	{
		if (LobbyManager.timerToStopUpdatesInBackground != null && currentGameLobby != null)
		{
			if (LobbyManager.timerToStopUpdatesInBackground.ElapsedMilliseconds < 30 * 1000)
			{
				return currentGameLobby.SendUpdateMessage();
			}
			else
            {
				timedOut = true;
				// so, we timed out in the background. DoBackgroundUpdate won't be called again, we'll get picked up 
				// in OnApplicationPause when the app resumes. 
            }
		}

		return false;
	}

	public void ForceLobbyStateChanged()
	{
		if (currentGameLobby != null)
			currentGameLobby.ForceLobbyStateChanged();
	}

	/// <summary>
	/// Focus loss takes the same path as a pause, so the player is marked away when the window
	/// loses focus.
	/// </summary>
	private void OnApplicationFocus(bool focus)
    {
		OnApplicationPause(!focus);
    }
}
