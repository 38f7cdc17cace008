/*
 * Keeps one Photon game connection and one Photon Chat client alive for the whole session, and
 * routes matchmaking, friends and party lobbies through them. Friends are stored in PlayerPrefs as
 * a JSON FriendsList under "friendsList", with each friend's last FriendStatus under
 * "friendStatus:<id>". Presence travels as JSON FriendStatus payloads, either as chat
 * online-status messages (UpdateStatus out, OnStatusUpdate in) or as private messages, and Update
 * sends them on a throttled timer. Game actions that need a connection park themselves in
 * onConnect, reconnect, and resume from OnJoinedLobby once the client is inside the lobby. Offline
 * and stealth modes replace matchmaking with rooms created locally, and chat callbacks are passed
 * on to the lobbyManager listener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;


public class NetworkManagerTorrinex : Photon.PunBehaviour, IChatClientListener
{
    /// <summary>
    /// Presence payload that players exchange as JSON. It is also the value kept per friend in
    /// PlayerPrefs, so its public fields are exactly what JsonUtility writes and reads on both
    /// paths.
    /// </summary>
    [System.Serializable]
    public class FriendStatus
    {
        public bool isOnline;
        public string friendId;
        public string displayName;
        public string gameVersion;
        public bool joinable;
        public string roomName;
        public int playersLeft;
        public LobbyManager.GameLobbyInfo gameLobbyInfo;
        public FriendStatus(bool isOnline, string friendId, string displayName, string gameVersion, LobbyManager.GameLobbyInfo gameLobbyInfo = null, bool joinable = false, string roomName = "")
        {
            this.isOnline = isOnline;
            this.friendId = friendId;
            this.displayName = displayName;
            this.gameVersion = gameVersion;
            this.joinable = joinable;
            this.roomName = roomName;
            this.gameLobbyInfo = gameLobbyInfo;
            // Filled from this client's MatchManager when the object is constructed, so a status
            // built here reports the local player's count.
            this.playersLeft = MatchManager.PlayersLeft();
        }

        public bool CanBeInvited()
        {
            // A friend can be invited only when online, not in a party lobby and not in a room.
            // For example, online with roomName "r1" gives false.
            if (!this.isOnline || this.InGameLobby() || this.Ingame())
                return false;
            return true;
        }

        public bool InGameLobby()
        {
            // A lobby counts only when the info object exists and carries a non-empty id.
            if (!this.isOnline || this.gameLobbyInfo == null || string.IsNullOrEmpty(this.gameLobbyInfo.id))
                return false;
            return true;
        }

        public bool Ingame()
        {
            // A leftover roomName on an offline friend does not count as being in a game.
            if (this.isOnline && !string.IsNullOrEmpty(this.roomName))
                return true;
            return false;
        }

        public bool VersionMatch()
        {
            // An empty version counts as a match, so the placeholder statuses created with
            // string.Empty are never reported as mismatched.
            if (string.IsNullOrEmpty(this.gameVersion))
                return true;
            return string.Equals(this.gameVersion, NetworkManagerTorrinex.Instance().GameVersion());
        }
    }
    /// <summary>
    /// friendIds holds accepted friends. friendIdsToNotify holds the ids that are still owed this
    /// player's status by private message, and Update clears an entry once a send succeeds. Plain
    /// arrays are used so that JsonUtility can persist the whole object.
    /// </summary>
    [System.Serializable]
    public class FriendsList
    {
        public string[] friendIds;
        public string[] friendIdsToNotify;
		/// <summary>
		/// Both arrays start empty, so a new list can be iterated and serialized without null
		/// checks.
		/// </summary>
		public FriendsList()
		{
			this.friendIds = new string[0];
			this.friendIdsToNotify = new string[0];
		}
        public bool Contains(string id)
        {
            for(int i=0; i < this.friendIds.Length; i++)
            {
                if(string.Equals(this.friendIds[i],id))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns false for a duplicate and true when the id was appended. The array is rebuilt
        /// through a List on each add.
        /// </summary>
        public bool Add(string id)
        {
            for(int i=0; i < this.friendIds.Length; i++)
            {
                if(string.Equals(this.friendIds[i],id))
                {
                    return false;
                }
            }
            List<string> l = new List<string>(this.friendIds);
            l.Add(id);
            this.friendIds = l.ToArray();
            return true;
        }
        /// <summary>
        /// List.Remove drops only the first match. Add keeps ids unique, so that is the only copy,
        /// and an absent id leaves the contents unchanged.
        /// </summary>
        public void Remove(string id)
        {
            List<string> l = new List<string>(this.friendIds);
            l.Remove(id);
            this.friendIds = l.ToArray();
        }

        public bool ContainsNotify(string id)
        {
            for(int i=0; i < this.friendIdsToNotify.Length; i++ )
            {
                if(string.Equals(this.friendIdsToNotify[i],id))
                {
                    return true;
                }
            }
            return false;
        }

        public bool AddNotify(string id)
        {
            for(int i=0; i < this.friendIdsToNotify.Length; i++)
            {
                if(string.Equals(this.friendIdsToNotify[i],id))
                {
                    return false;
                }
            }
            List<string> l = new List<string>(this.friendIdsToNotify);
            l.Add(id);
            this.friendIdsToNotify = l.ToArray();
            return true;
        }
        public void RemoveNotify(string id)
        {
            List<string> l = new List<string>(this.friendIdsToNotify);
            l.Remove(id);
            this.friendIdsToNotify = l.ToArray();
        }
        /// <summary>
        /// Drops every pending id that appears in notifies. Each entry is checked against the whole
        /// list.
        /// </summary>
        public void RemoveNotifies(List<string> notifies)
        {
            List<string> l = new List<string>(this.friendIdsToNotify);
            l.RemoveAll( s => notifies.Contains(s));
            this.friendIdsToNotify = l.ToArray();
        }
        public bool HaveFriendsToNotify()
        {
            return (this.friendIdsToNotify.Length > 0);
        }
    }
    /// <summary>
    /// Receives the live friendStatuses dictionary itself, not a snapshot.
    /// </summary>
    public delegate void friendStatusesDelegate(Dictionary<string, FriendStatus> statuses);
    /// <summary>
    /// Static, so subscribers attach without holding an instance. It is raised through
    /// OnFriendStatusesChanged after any friend or status change.
    /// </summary>
    public static NetworkManagerTorrinex.friendStatusesDelegate onFriendStatusesChanged = null;
    [SerializeField] string gameVersion = "0.1";
    /// <summary>
    /// The room properties built by the most recent create call. OnJoinedRoom reads these in
    /// offline mode instead of the room's own properties.
    /// </summary>
    ExitGames.Client.Photon.Hashtable offlineCustomProperties;
    bool wasOnlinePriorToTutorial = false;
    /// <summary>
    /// Counts Connect calls since the last successful connection. OnConnectedToPhoton and the start
    /// of each join or tutorial flow reset it, and failure retries stop once it reaches
    /// maxConnectionAttempts.
    /// </summary>
    int connectionAttempts = 0;
    const int maxConnectionAttempts = 3;
    /// <summary>
    /// A single pending action that OnJoinedLobby runs once and then clears. A new assignment
    /// replaces any earlier one.
    /// </summary>
    System.Action onConnect = null;
    /// <summary>
    /// When true, PhotonNetwork.offlineMode is on but IsInOfflineMode still reports false, and
    /// connection-failure callbacks skip their retries.
    /// </summary>
    static bool stealthMode = false;
    /// <summary>
    /// Time.time deadlines for the keep-alive checks in Update. The first Photon check comes 10 s
    /// in and the first chat check 15 s in.
    /// </summary>
    float nextPhotonKeepAlive = 10.0f;
	float nextChatKeepAlive = 15.0f;
    /// <summary>
    /// Ids waiting to be registered with the chat client's friend list. The queue is cleared only
    /// when AddFriends accepts them.
    /// </summary>
    List<string> friendsToAdd = new List<string>();
    Dictionary<string,FriendStatus> friendStatuses = new Dictionary<string,FriendStatus>();

    static NetworkManagerTorrinex networkManager;
    public IChatClientListener lobbyManager;

    /// <summary>
    /// Update runs the friend sync every chatUpdatePeriod seconds while chat is ready, and retries
    /// every tenth of that otherwise.
    /// </summary>
    float nextChatUpdate = 0f;
    const float chatUpdatePeriod = 5f;

    bool addedFriends = false;

    ChatClient chatClient;

    FriendsList friendsList;

    Job waitConnectJob;

    bool joiningFriendGame = false;

    /// <summary>
    /// The version string that Connect sends to Photon. It is derived in Awake and can be replaced
    /// by SplitPlay.
    /// </summary>
    string splitPlayGameVersion = "";

    public static NetworkManagerTorrinex Instance()
    {
        return networkManager;
    }

    /// <summary>
    /// Registers the singleton before anything calls Instance(), then restores the persisted
    /// friends. Each stored id is queued for AddFriends. Its saved status is reloaded with isOnline
    /// and joinable forced false, because the data may be stale, and a "unknown" placeholder is
    /// used when no usable status is stored. For example, gameVersion "0.1" with crossPlay off
    /// gives a split version of "0.1and".
    /// </summary>
    void Awake()
    {
        this.splitPlayGameVersion = this.gameVersion;
        if (!ServerSideSettings.CurrentSettings().crossPlay)
        {
            this.splitPlayGameVersion = string.Format("{0}and", this.gameVersion);
        }
        networkManager = this;
        // Limits, in seconds, how long PUN keeps the connection while the app is in the
        // background.
        PhotonNetwork.BackgroundTimeout = 3;
        DebugWindow.PrintMessage(string.Format("IP address {0}, external ip address {1}", Network.player.ipAddress, Network.player.externalIP), Color.red);
        // GetString returns an empty string when the key is missing. A null result is replaced by
        // an empty list on the next lines.
        friendsList = JsonUtility.FromJson<FriendsList>(PlayerPrefs.GetString("friendsList"));
        if(friendsList == null)
        {
            friendsList = new FriendsList();
        }
        foreach(string s in friendsList.friendIds)
        {
            friendsToAdd.Add(s);
            string key = string.Format("friendStatus:{0}",s);
            if(PlayerPrefs.HasKey(key))
            {
                FriendStatus status = JsonUtility.FromJson<FriendStatus>(PlayerPrefs.GetString(key));
                if(status != null)
                {
                    status.isOnline = false;
                    status.joinable = false;
                    this.friendStatuses[s] = status;
                    continue;
                }

            }
            this.friendStatuses[s] = new FriendStatus(false,s,"unknown", string.Empty);

        }
    }
    void Start()
    {
        // Keeps this object and both connections alive across the level loads started in
        // OnJoinedRoom.
        DontDestroyOnLoad(this.gameObject);
        this.Connect();
    }


    void Update()
    {
        if(this.chatClient != null)
        {
            // The chat client processes incoming traffic and raises its listener callbacks only
            // inside Service, so none of the IChatClientListener methods below fire unless it is
            // called every frame.
            this.chatClient.Service();
        }
        if(Time.time > nextChatUpdate)
        {
            if ((this.chatClient != null) && this.chatClient.CanChat)
            {
                // If AddFriends returns false, the queue is kept and the same ids are offered
                // again on the next pass.
                if (friendsToAdd.Count > 0)
                {
                    if (this.chatClient.AddFriends(friendsToAdd.ToArray()))
                    {
                        friendsToAdd.Clear();
                    }
                }

                // Each pending friend whose cached status is online is sent this player's status.
                // Friends who are offline or have no cached status stay queued for a later pass.
                if (this.friendsList.HaveFriendsToNotify())
                {
                    // Built once per pass. It carries isOnline true and no lobby or room
                    // information.
                    FriendStatus status = new FriendStatus(true, PlayerPrefs.GetString("friendId"), PlayerPrefs.GetString("playerName"), NetworkManagerTorrinex.Instance().GameVersion());
                    List<string> sentFriends = null;
                    foreach (string s in this.friendsList.friendIdsToNotify)
                    {
                        FriendStatus saved_status = null;
                        if (this.friendStatuses.TryGetValue(s, out saved_status))
                        {
                            if (saved_status.isOnline)
                            {
                                bool success = this.chatClient.SendPrivateMessage(s, JsonUtility.ToJson(status), false);
                                if (success)
                                {
                                    if (sentFriends == null)
                                    {
                                        sentFriends = new List<string>();
                                    }
                                    sentFriends.Add(s);
                                }
                            }
                        }

                    }
                    // Only ids whose send succeeded are dropped, and the shrunken list is saved
                    // straight away.
                    if (sentFriends != null && sentFriends.Count > 0)
                    {
                        this.friendsList.RemoveNotifies(sentFriends);
                        PlayerPrefs.SetString("friendsList", JsonUtility.ToJson(this.friendsList));
                    }
                }
                nextChatUpdate = Time.time + chatUpdatePeriod;

            }
            else
            {
                nextChatUpdate = Time.time + (chatUpdatePeriod / 10f);//try again shortly
            }

        }

        // The Photon check takes priority. Because of the else-if, the chat check runs only on
        // frames where the Photon check is not due. After a Photon check the next one comes in 7
        // s, and chat checks repeat every 5 s.
        if(Time.time > nextPhotonKeepAlive)
        {
            if(ServerSideSettings.CurrentSettings().networkKeepAlive && (!PhotonNetwork.connected))
            {
                this.Connect();
            }
            nextPhotonKeepAlive = Time.time + 7f;
        }
        else if(Time.time > nextChatKeepAlive)
        {
            // Chat reconnects only while Photon is connected, so a dropped game connection is
            // restored before chat.
            if(ServerSideSettings.CurrentSettings().chatKeepAlive && PhotonNetwork.connected)
            {
                if(this.chatClient == null || (!this.chatClient.CanChat))
                {
                    this.Connect_Chat();
                }
            }
            nextChatKeepAlive = Time.time + 5f;
        }
    }

    IEnumerator MasterPrint()
    {
        while(true)
        {
            yield return new WaitForSeconds(3f);
            if(PhotonNetwork.masterClient != null)
            {
                DebugWindow.PrintMessage(string.Format("MASTER {0}",PhotonNetwork.masterClient.NickName), Color.Lerp(Color.yellow,Color.red,0.5f));
            }
        }
  
    }

    /// <summary>
    /// Gives the version used to compare friend statuses: the plain gameVersion when crossPlay is
    /// on, otherwise splitPlayGameVersion. Connect reads splitPlayGameVersion directly and does not
    /// call this method.
    /// </summary>
    public string GameVersion()
    {
        if(ServerSideSettings.CurrentSettings().crossPlay)
        {
            return this.gameVersion;
        }
        else
        {
            return this.splitPlayGameVersion;
        }
    }

    /// <summary>
    /// Every call counts as an attempt, including keep-alive reconnects. The stored friendId
    /// becomes the Photon user id, which gives friends and expectedUsers a stable key for this
    /// player.
    /// </summary>
    public void Connect()
    {
        this.connectionAttempts ++;
        Debug.LogFormat("Connection attempt {0}",this.connectionAttempts);
        DebugWindow.PrintMessage(string.Format("PHOTON Connection attempt {0}",this.connectionAttempts), Color.cyan);

        PhotonNetwork.AuthValues = new AuthenticationValues();
        PhotonNetwork.AuthValues.UserId = PlayerPrefs.GetString("friendId");
        PhotonNetwork.ConnectToRegion(CloudRegionCode.us, this.splitPlayGameVersion);
    }

    public void Connect_Chat()
    {
        // The client is created once, with this object as its listener, and is reused on every
        // reconnect.
        if(this.chatClient == null)
        {
            this.chatClient = new ChatClient(this);
            this.chatClient.UseBackgroundWorkerForSending = true;
        }

        // A client that cannot chat is first disconnected, then connected again to the US region
        // under the stored friendId.
        if(!this.chatClient.CanChat)
        {
            this.chatClient.Disconnect();
            this.chatClient.ChatRegion = "US";
            this.chatClient.Connect("YOUR_PHOTON_CHAT_APP_ID","gunsRoyale",new ExitGames.Client.Photon.Chat.AuthenticationValues(PlayerPrefs.GetString("friendId")));
        }

    }

    public bool CanChat()
    {
        if((this.chatClient != null) && this.chatClient.CanChat)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Leaves every public channel the client holds. The channel names are copied into an array
    /// before the call.
    /// </summary>
    public void LeaveAllGameLobbies()
    {
        if(this.chatClient != null)
        {
            this.chatClient.Unsubscribe(new List<string>(this.chatClient.PublicChannels.Keys).ToArray());
        }
    }

    /// <summary>
    /// Party lobbies are public chat channels named by the lobby id. IsInGameLobby reads membership
    /// from PublicChannels, which shows a channel only after the subscribe has completed.
    /// </summary>
    public void JoinGameLobby(string id)
    {
        if (this.chatClient != null)
        {
            this.chatClient.Subscribe(new string[] {id});
        }
    }

    public bool IsInGameLobby(string id)
    {
        if ((this.chatClient != null) && this.chatClient.PublicChannels.ContainsKey(id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true once the message is handed to the client. That does not confirm delivery.
    /// </summary>
    public bool PublishMessage(string chan, string msg)
    {
        if ((this.chatClient != null) && this.chatClient.CanChat)
        {
            this.chatClient.PublishMessage(chan, msg, false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Publishes this player's presence as a chat status message, which friends receive in
    /// OnStatusUpdate. It does nothing while chat is unavailable, and the chat OnConnected callback
    /// calls it again.
    /// </summary>
    public void UpdateStatus(LobbyManager.GameLobbyInfo currentGameLobbyInfo = null)
    {
        if((this.chatClient == null) || (!this.chatClient.CanChat))
        {
            return;
        }

        // joinable is true only inside a room that is open, visible and not invite-only. For
        // example, room "abc" open and visible gives joinable true and roomName "abc", and friends
        // on the same version are then shown a join prompt.
        FriendStatus status = new FriendStatus(!IsInOfflineMode(), PlayerPrefs.GetString("friendId"), PlayerPrefs.GetString("playerName"), this.GameVersion(), currentGameLobbyInfo, (PhotonNetwork.room != null) && PhotonNetwork.room.IsOpen && PhotonNetwork.room.IsVisible && !LobbyManager.Instance().InviteOnly(), (PhotonNetwork.room != null) ? PhotonNetwork.room.Name : string.Empty);
        string ser = JsonUtility.ToJson(status);
        if (!string.IsNullOrEmpty(ser))
        {
            this.chatClient.SetOnlineStatus(ChatUserStatus.Online, ser);
        }
    }

    public bool IsFriend(string friendId)
    {
        return this.friendsList.Contains(friendId);
    }

    /// <summary>
    /// Collects the lobby info of online friends whose lobby has an id and a capacity above zero.
    /// It writes the friend's display name into the stored info object and returns those objects
    /// themselves.
    /// </summary>
    public List<LobbyManager.GameLobbyInfo> FriendLobbyInfos()
    {
        List<LobbyManager.GameLobbyInfo> ret = new List<LobbyManager.GameLobbyInfo>();
        foreach(KeyValuePair<string,FriendStatus> kv in this.friendStatuses)
        {
            if(kv.Value.isOnline && kv.Value.gameLobbyInfo != null && !string.IsNullOrEmpty(kv.Value.gameLobbyInfo.id) && kv.Value.gameLobbyInfo.capacity > 0)
            {
                kv.Value.gameLobbyInfo.playerName = kv.Value.displayName;
                ret.Add(kv.Value.gameLobbyInfo);
            }
        }
        return ret;
    }

    public void SendPrivateMessage(string userId, string msg)
    {
        if ((this.chatClient != null) && this.chatClient.CanChat)
        {
            this.chatClient.SendPrivateMessage(userId, msg, false);
        }
    }

    public void AddFriend(string friendId, string displayName = null)
    {
        // Known friends are left untouched. Every step below runs only for a new id.
        if(this.friendsList.Contains(friendId))
        {
            return;
        }
        // Add repeats the duplicate check, so it succeeds here. This player's status is sent at
        // once when a chat client exists, and the id is also queued for notification so that
        // Update sends it again once the friend is seen online.
        if (this.friendsList.Add(friendId))
        {
            FriendStatus thisplayerStatus = new FriendStatus(true, PlayerPrefs.GetString("friendId"), PlayerPrefs.GetString("playerName"), NetworkManagerTorrinex.Instance().GameVersion());
            if (this.chatClient != null)
            {
                this.chatClient.SendPrivateMessage(friendId, JsonUtility.ToJson(thisplayerStatus), false);
            }
            this.friendsList.AddNotify(friendId);
        }
        PlayerPrefs.SetString("friendsList", JsonUtility.ToJson(this.friendsList));
        string key = string.Format("friendStatus:{0}", friendId);
        // The placeholder status takes the given display name when one is supplied. A status
        // already stored for this id replaces it.
        FriendStatus status = new FriendStatus(false, friendId, "unknown", string.Empty);
        if (!string.IsNullOrEmpty(displayName))
        {
            status.displayName = displayName;
        }
        if (PlayerPrefs.HasKey(key))
        {
            FriendStatus storedStatus = JsonUtility.FromJson<FriendStatus>(PlayerPrefs.GetString(key));
            if (storedStatus != null)
            {
                status = storedStatus;
            }
        }
        this.friendStatuses[friendId] = status;
        PlayerPrefs.SetString(key, JsonUtility.ToJson(status));


        // Queues the id for chat friend registration, then tells listeners and the lobby that the
        // friend set has changed.
        friendsToAdd.Add(friendId);
        this.OnFriendStatusesChanged();
        LobbyManager.Instance().ForceLobbyStateChanged();
    }
    void OnFriendStatusesChanged()
    {
        if(NetworkManagerTorrinex.onFriendStatusesChanged != null)
        {
            NetworkManagerTorrinex.onFriendStatusesChanged(this.friendStatuses);
        }
    }
    /// <summary>
    /// Removes the id from both arrays, from its persisted status and from memory, then notifies
    /// listeners.
    /// </summary>
    public void RemoveFriend(string friendId)
    {
        this.friendsList.Remove(friendId);
        this.friendsList.RemoveNotify(friendId);
        PlayerPrefs.SetString("friendsList", JsonUtility.ToJson(this.friendsList));
        string key = string.Format("friendStatus:{0}", friendId);
        PlayerPrefs.DeleteKey(key);
        this.friendStatuses.Remove(friendId);
        this.OnFriendStatusesChanged();
    }

    public void ForceFriendStatusesUpdate()
    {
        this.OnFriendStatusesChanged();
    }

    public void InviteFriend()
    {
        ShareSheet shareSheet = new ShareSheet();
        shareSheet.Text = Localizer.String("gr_267");
        // The player name is URL-escaped so that spaces and symbols survive in the query string.
        // The friendId is inserted as it is.
        shareSheet.URL = string.Format("https://invite.example/gunsroyale.html?friendId={0}&displayName={1}", PlayerPrefs.GetString("friendId"), WWW.EscapeURL(PlayerPrefs.GetString("playerName")));

        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(shareSheet, FinishedInvite);
    }

    void FinishedInvite(eShareResult _result)
    {

    }
    #region Chat Listener

    /// <summary>
    /// The chat callbacks in this region are forwarded to lobbyManager when it is set, and some
    /// also update friend state first.
    /// </summary>
    public void DebugReturn(DebugLevel debugLevel, string message)
    {
        if (this.lobbyManager != null)
        {
            this.lobbyManager.DebugReturn(debugLevel, message);
        }

    }
    public void OnDisconnected()
    {
        if (this.lobbyManager != null)
        {
            this.lobbyManager.OnDisconnected();
        }
    }
    /// <summary>
    /// Publishes presence and queues every saved friend again, so Update registers them with the
    /// new chat session.
    /// </summary>
    public void OnConnected()
    {
        if (this.lobbyManager != null)
        {
            this.lobbyManager.OnConnected();
        }
        UpdateStatus();
        friendsToAdd.AddRange(friendsList.friendIds);

    }

    public void OnChatStateChange(ChatState state)
    {
        if (this.lobbyManager != null)
        {
            this.lobbyManager.OnChatStateChange(state);
        }
    }

    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        if (this.lobbyManager != null)
        {
            this.lobbyManager.OnGetMessages(channelName, senders, messages);
        }

    }

    /// <summary>
    /// Messages the player sent to themselves are ignored.
    /// </summary>
    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        if(string.Equals(sender, PlayerPrefs.GetString("friendId")))
        {
            return;
        }
        // A message from someone not yet a friend is read as a friend request carrying their
        // FriendStatus. For example, A adds B, so AddFriend sends A's status to B. B does not know
        // A, so B adds A here and sends its own status back. A already lists B, so A only forwards
        // the message.
        if(!this.friendsList.Contains(sender))
        {
            try
            {
                // The cast and the parse sit inside the try, so a non-string or malformed message
                // is ignored. The sender is then not added, and the message is still forwarded.
                FriendStatus theirstatus = JsonUtility.FromJson<FriendStatus>((string)message);
                if(theirstatus != null)
                {
                    this.AddFriend(sender, theirstatus.displayName);
                    // Set after AddFriend, so the sender's real status replaces the placeholder or
                    // stored one, and the raw JSON becomes the saved copy.
                    this.friendStatuses[sender] = theirstatus;
                    string key = string.Format("friendStatus:{0}",sender);
                    PlayerPrefs.SetString(key, (string)message);
                    this.OnFriendStatusesChanged();
                }
            }
            catch
            {

            }
            // Republishes presence so the new friend receives the current room and lobby state.
            this.UpdateStatus();
        }
        if (this.lobbyManager != null)
        {
            this.lobbyManager.OnPrivateMessage(sender, message, channelName);
        }
    }

    public void OnSubscribed(string[] channels, bool[] results)
    {

        if (this.lobbyManager != null)
        {
            this.lobbyManager.OnSubscribed(channels, results);
        }
    }

    public void OnUnsubscribed(string[] channels)
    {
        if (this.lobbyManager != null)
        {
            this.lobbyManager.OnUnsubscribed(channels);
        }
    }


    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {

        // Status updates from non-friends are not recorded or forwarded.
        if(!this.friendsList.Contains(user))
        {
            return;
        }
        if(gotMessage && (message != null))
        {
            FriendStatus friendStatus = JsonUtility.FromJson<FriendStatus>((string)message);
            if (friendStatus != null)
            {
                // The chat-level Offline state overrides the isOnline flag inside the payload.
                if(status == ChatUserStatus.Offline)
                {
                    friendStatus.isOnline = false;
                }
                this.friendStatuses[user] = friendStatus;
                string key = string.Format("friendStatus:{0}", user);
                PlayerPrefs.SetString(key, (string)message);

                // A prompt is driven only for a friend in a room on the same version. A joinable
                // room raises the join prompt, and a closed one withdraws it.
                if(!string.IsNullOrEmpty(friendStatus.roomName) && string.Equals(NetworkManagerTorrinex.Instance().GameVersion(), friendStatus.gameVersion))
                {
                    if(friendStatus.joinable)
                    {
                        JoinGamePromptController.Instance().DoFriendPrompt(friendStatus);
                    }
                    else
                    {
                        JoinGamePromptController.Instance().KillFriendPrompt(friendStatus);
                    }
                }
                this.OnFriendStatusesChanged();
            }
        }
        else if(status == ChatUserStatus.Offline && this.friendStatuses.ContainsKey(user))
        {
            FriendStatus friendStatus = this.friendStatuses[user];
            friendStatus.isOnline = false;
            this.friendStatuses[user] = friendStatus;
            this.OnFriendStatusesChanged();
        }

        if (this.lobbyManager != null)
        {
            this.lobbyManager.OnStatusUpdate(user, status, gotMessage, message);
        }
    }

    void OnApplicationQuit()
    {
        if(this.chatClient != null)
        {
            this.chatClient.Disconnect();
        }
    }

    #endregion

    #region Photon Network Listener

    public void Disconnect()
    {
        PhotonNetwork.Disconnect();
    }

    public void OnDisconnectedFromPhoton()
    {
        DebugWindow.PrintMessage("PHOTON OnDisconnectedFromPhoton", Color.cyan);
    }
    /// <summary>
    /// Stealth mode is offline on purpose, so no retry is made. Otherwise the retry delay grows
    /// with each attempt: attempt 1 waits 0.5 s and attempt 2 waits 1.0 s. Connect counts before
    /// connecting, so the third failure shows the connectivity prompt.
    /// </summary>
    public void OnConnectionFail()
    {
        DebugWindow.PrintMessage("PHOTON OnConnectionFail", Color.cyan);
        if(stealthMode)
        {
            return;
        }
        if(this.connectionAttempts < NetworkManagerTorrinex.maxConnectionAttempts)
        {
            this.WaitForSecondsThenConnect(0.5f * this.connectionAttempts);
        }
        else
        {
            ConnectionOverlay.Instance().ShowConnectivityPrompt();
        }
    }
    public void OnFailedToConnectToPhoton()
    {
        DebugWindow.PrintMessage("PHOTON OnFailedToConnectToPhoton", Color.cyan);
        if(stealthMode)
        {
            return;
        }
        if(this.connectionAttempts < NetworkManagerTorrinex.maxConnectionAttempts)
        {
            this.WaitForSecondsThenConnect(0.5f * this.connectionAttempts);
        }
        else
        {
            ConnectionOverlay.Instance().ShowConnectivityPrompt();
        }
    }
    /// <summary>
    /// Resets the attempt counter and starts chat.
    /// </summary>
    public void OnConnectedToPhoton()
    {
        DebugWindow.PrintMessage("PHOTON OnConnectedToPhoton", Color.cyan);
        this.connectionAttempts = 0;
        Debug.LogFormat("GameVersion {0}",PhotonNetwork.gameVersion);
        this.Connect_Chat();
        // When the version Photon holds differs from splitPlayGameVersion and the client is not in
        // a room, the connection is dropped and made again with the current value.
        if(PhotonNetwork.connected && !PhotonNetwork.inRoom && !string.Equals(PhotonNetwork.gameVersion, this.splitPlayGameVersion))
        {
            PhotonNetwork.Disconnect();
            PhotonNetwork.gameVersion = this.splitPlayGameVersion;
            this.Connect();
        }
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        DebugWindow.PrintMessage("PHOTON OnPhotonJoinRoomFailed", Color.cyan);
        // A failed friend join leaves the room, returns to the start menu and shows the
        // friend-specific prompt.
        if(this.joiningFriendGame)
        {
            PhotonNetwork.LeaveRoom();
            MenusManager.Instance().OpenMenu(MenuType.START);
            ConnectionOverlay.Instance().ShowJoinFriendFailPrompt();
        }
        else if(codeAndMsg.Length > 0)
        {
            //Error codes that let us try to join another room
            if ((short)codeAndMsg[0] == 32764 || (short)codeAndMsg[0] == 32758 || (short)codeAndMsg[0] == 32765 || (short)codeAndMsg[0] == 32766)
            {
                // Falls back to matchmaking with ignoreStealthMode false, so the full connection
                // and stealth checks run again.
                JoinRandomGame(false, MatchmakingMode.FillRoom,null);
            }
            else
            {
                ConnectionOverlay.Instance().ShowJoinFailPrompt((short)codeAndMsg[0]);
            }
        }
        else
        {
            // -1 is shown when the failure carried no code.
            ConnectionOverlay.Instance().ShowJoinFailPrompt(-1);
        }
    }

    /// <summary>
    /// Only one delayed reconnect is kept pending. An earlier one is killed, so repeated failures
    /// do not stack connect calls.
    /// </summary>
    void WaitForSecondsThenConnect(float waitTime)
    {
        if(this.waitConnectJob != null)
        {
            this.waitConnectJob.Kill();
        }
        this.waitConnectJob = new Job(this._waitForSecondsThenConnect(waitTime),true);
    }

    IEnumerator _waitForSecondsThenConnect(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        this.Connect();
    }

    /// <summary>
    /// The action parked by a join flow runs at most once, here after lobby entry. Presence is then
    /// republished.
    /// </summary>
    public void OnJoinedLobby()
    {
        DebugWindow.PrintMessage("PHOTON OnJoinedLobby", Color.cyan);
        if(this.onConnect != null)
        {
            this.onConnect();
        }
        this.onConnect = null;
        UpdateStatus();
    }

    public override void OnConnectedToMaster()
    {
        DebugWindow.PrintMessage("PHOTON OnConnectedToMaster", Color.cyan);
        // Joining the lobby leads to OnJoinedLobby, so parked actions wait for lobby entry, not
        // just for the master connection.
        PhotonNetwork.JoinLobby();
    }



    #endregion

    #region Game Creation/Joining and Leaving

    /// <summary>
    /// Runs in two passes. The first pass, online and not ignoring stealth, goes through
    /// CheckVersionThen, which after one frame takes its second callback. In stealth mode that
    /// callback leaves offline mode and retries after 0.1 s. Otherwise it retries at once with
    /// ignoreStealthMode true.
    /// </summary>
    public void DoTutorial(bool ignoreStealthMode = false)
    {
        if((!ignoreStealthMode) && !PhotonNetwork.offlineMode)
        {
            StartCoroutine(this.CheckVersionThen(() =>
            {
                this.EnterOfflineMode(true);
                StartCoroutine(this.WaitThenDo(0.1f, () =>
                {
                    this.DoTutorial(true);
                }));
            },
            () =>
            {
                if(stealthMode)
                {
                    this.ExitOfflineMode();
                    StartCoroutine(this.WaitThenDo(0.1f, () =>
                    {
                        this.DoTutorial(true);
                    }));
                }
                else
                {
                    this.DoTutorial(true);
                }
            }));
            return;
        }
        this.connectionAttempts = 0;
        if(!PhotonNetwork.insideLobby)
        {
            PhotonNetwork.JoinLobby();
        }
        if (IsInOfflineMode())
        {
            ConnectionOverlay.Instance().ShowLoadingPrompt();
        }
        else
        {
            ConnectionOverlay.Instance().ShowConnectingPrompt();
        }

        // Online but not yet ready: the tutorial is parked in onConnect and a reconnect is made in
        // 0.5 s. The parked call passes no argument, so it starts over at the first pass.
        if(!stealthMode && (!IsInOfflineMode()) && (!PhotonNetwork.connectedAndReady))
        {
            this.onConnect = () =>
                {
                    this.DoTutorial();
                };
            this.WaitForSecondsThenConnect(0.5f);
            return;
        }

        // Photon assigns the room name because null is passed. The room is closed, hidden and
        // limited to one player, so no one else can join. Only creator, creatorFriendId and
        // gameType are listed for the lobby, while "map" and "settings" are read in OnJoinedRoom.
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.isOpen = false;
        roomOptions.isVisible = false;
        roomOptions.maxPlayers = 1;
        ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
        customProperties.Add("map", (int)Level.TUTORIAL);
        string settings = JsonUtility.ToJson(ServerSideSettings.settings);
        customProperties.Add("settings", settings);
        customProperties.Add("creator", PhotonNetwork.playerName);
        customProperties.Add("creatorFriendId", PlayerPrefs.GetString("friendId"));
        customProperties.Add("gameType", GameType.SOLO);
        roomOptions.customRoomProperties = customProperties;
        roomOptions.CustomRoomPropertiesForLobby = new string[] { "creator","creatorFriendId", "gameType" };
        this.offlineCustomProperties = customProperties;
       PhotonNetwork.CreateRoom(null, roomOptions, null);
    }

    /// <summary>
    /// Party properties are set or cleared on the player first, so they are in place before the
    /// room is joined. The room is open, visible unless private, and publishes user ids. Its
    /// capacity comes from the settings for the host level and game type, and expectedUsers
    /// reserves slots for the party.
    /// </summary>
    public void CreateGame(bool isPrivate, LobbyManager.GameLobby fromGameLobby = null)
    {
        if(fromGameLobby == null)
        {
            this.ClearLobbyCustomPlayerProperties();
        }
        else
        {
            this.SetLobbyCustomPlayerProperties(fromGameLobby);
        }
        RoomOptions roomOptions = new RoomOptions();

        roomOptions.isOpen = true;
        roomOptions.isVisible = (!isPrivate);
        roomOptions.PublishUserId = true;
        ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();

        int level = LevelManager.HostLevel();
        
        customProperties.Add("map", level);
        roomOptions.maxPlayers = (byte)ServerSideSettings.settings.MaxPlayers(level, GameController.SelectedGameType);
        string settings = JsonUtility.ToJson(ServerSideSettings.settings);
        customProperties.Add("settings", settings);

        customProperties.Add("creator", PhotonNetwork.playerName);
        customProperties.Add("creatorFriendId", PlayerPrefs.GetString("friendId"));
        customProperties.Add("gameType", GameController.SelectedGameType);
        roomOptions.customRoomProperties = customProperties;
        roomOptions.CustomRoomPropertiesForLobby = new string[] { "creator","creatorFriendId", "gameType" };
        this.offlineCustomProperties = customProperties;
        PhotonNetwork.CreateRoom(null, roomOptions, null, LobbyManager.expectedUsers);
    }

    public void JoinRandomGame(bool ignoreStealthMode = false, MatchmakingMode matchmakingMode = MatchmakingMode.FillRoom, LobbyManager.GameLobby fromGameLobby = null)
    {
        if (fromGameLobby == null)
        {
            this.ClearLobbyCustomPlayerProperties();
        }
        else
        {
            this.SetLobbyCustomPlayerProperties(fromGameLobby);
        }
        // A player without the hasPlayedFirstGame key skips matchmaking and the connection checks,
        // and instead creates a public game on easy difficulty.
        if(!PlayerPrefs.HasKey("hasPlayedFirstGame"))
        {
            GameController.difficulty = Difficulty.EASY;
            this.CreateGame(false);
            return;
        }

        this.joiningFriendGame = false;

        DebugWindow.PrintMessage(string.Format("PHOTON JoinRandomGame ignoreStealthMode={0}", ignoreStealthMode), Color.cyan);
        
        if ((!ignoreStealthMode) && !PhotonNetwork.offlineMode)
        {
            StartCoroutine(this.CheckVersionThen(() =>
            {
                this.EnterOfflineMode(true);
                StartCoroutine(this.WaitThenDo(0.1f, () =>
                {
                    this.JoinRandomGame(true, matchmakingMode, fromGameLobby);
                }));
            },
            () =>
            {
                if(stealthMode)
                {
                    this.ExitOfflineMode();
                    StartCoroutine(this.WaitThenDo(0.1f, () =>
                    {
                        this.JoinRandomGame(true, matchmakingMode, fromGameLobby);
                    }));
                }
                else
                {
                    this.JoinRandomGame(true, matchmakingMode, fromGameLobby);
                }
            }));
            return;
        }

        this.connectionAttempts = 0;
        if (IsInOfflineMode())
        {
            ConnectionOverlay.Instance().ShowLoadingPrompt();
        }
        else
        {
            ConnectionOverlay.Instance().ShowConnectingPrompt();
        }
        // As in DoTutorial, the request waits in onConnect while the connection is not ready. The
        // parked call passes ignoreStealthMode false, so it goes through the first pass again.
        if (!stealthMode && (!IsInOfflineMode()) && (!PhotonNetwork.connectedAndReady))
        {
            this.onConnect = () =>
            {
                this.JoinRandomGame(false, matchmakingMode, fromGameLobby);
            };
            this.WaitForSecondsThenConnect(0.5f);
            return;
        }
        if (!PhotonNetwork.insideLobby)
        {
            PhotonNetwork.JoinLobby();
        }

        // In offline or stealth mode there is no server to search, so a room is created locally.
        if (IsInOfflineMode() || stealthMode)
        {
            this.OnPhotonRandomJoinFailed();
        }
        else
        {
            // Matches only rooms with the same gameType. The 0 passed for maximum players accepts
            // any room size.
            ExitGames.Client.Photon.Hashtable query = new ExitGames.Client.Photon.Hashtable();
            query.Add("gameType", GameController.SelectedGameType);
            PhotonNetwork.JoinRandomRoom(query, 0, matchmakingMode, null, null, LobbyManager.expectedUsers);
        }
    }

    /// <summary>
    /// friendGame is recorded so that OnPhotonJoinRoomFailed can choose the friend-specific failure
    /// path. The stealth and connection handling is the same as in JoinRandomGame.
    /// </summary>
    public void JoinGame(string name, bool ignoreStealthMode, bool friendGame, LobbyManager.GameLobby fromGameLobby)
    {
        if (fromGameLobby == null)
        {
            this.ClearLobbyCustomPlayerProperties();
        }
        else
        {
            this.SetLobbyCustomPlayerProperties(fromGameLobby);
        }
        this.joiningFriendGame = friendGame;
        DebugWindow.PrintMessage(string.Format("PHOTON JoinGame {0} ignoreStealthMode={1}", name, ignoreStealthMode), Color.cyan);

        if ((!ignoreStealthMode) && !PhotonNetwork.offlineMode)
        {
            StartCoroutine(this.CheckVersionThen(() =>
            {
                this.EnterOfflineMode(true);
                StartCoroutine(this.WaitThenDo(0.1f, () =>
                {
                    this.JoinGame(name, true, friendGame, fromGameLobby);
                }));
            },
            () =>
            {
                if(stealthMode)
                {
                    this.ExitOfflineMode();
                    StartCoroutine(this.WaitThenDo(0.1f, () =>
                    {
                        this.JoinGame(name, true, friendGame, fromGameLobby);
                    }));
                }
                else
                {
                    this.JoinGame(name, true, friendGame, fromGameLobby);
                }
            }));
            return;
        }

        this.connectionAttempts = 0;
        if (IsInOfflineMode())
        {
            ConnectionOverlay.Instance().ShowLoadingPrompt();
        }
        else
        {
            ConnectionOverlay.Instance().ShowConnectingPrompt();
        }
        if (!stealthMode && (!IsInOfflineMode()) && (!PhotonNetwork.connectedAndReady))
        {
            this.onConnect = () =>
            {
                this.JoinGame(name, false, friendGame, fromGameLobby);
            };
            this.WaitForSecondsThenConnect(0.5f);
            return;
        }
        if (!PhotonNetwork.insideLobby)
        {
            PhotonNetwork.JoinLobby();
        }

        // In offline or stealth mode the named room cannot be joined, so a new room is created
        // instead.
        if (IsInOfflineMode() || stealthMode)
        {
            this.OnPhotonRandomJoinFailed();
        }
        else
        {
            PhotonNetwork.JoinRoom(name, LobbyManager.expectedUsers);
        }
    }

    /// <summary>
    /// Creates an open, visible room with the same properties as a public CreateGame.
    /// JoinRandomGame and JoinGame call it directly in offline or stealth mode.
    /// </summary>
    void OnPhotonRandomJoinFailed()
    {
        DebugWindow.PrintMessage("PHOTON OnPhotonRandomJoinFailed", Color.cyan);

        RoomOptions roomOptions = new RoomOptions();
        
        roomOptions.isOpen = true;
        roomOptions.isVisible = true;
        roomOptions.PublishUserId = true;
        ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();

        int level = LevelManager.HostLevel();
        
        customProperties.Add("map", level);
        roomOptions.maxPlayers = (byte)ServerSideSettings.settings.MaxPlayers(level, GameController.SelectedGameType);
        string settings = JsonUtility.ToJson(ServerSideSettings.settings);
        customProperties.Add("settings", settings);

        customProperties.Add("creator", PhotonNetwork.playerName);
        customProperties.Add("creatorFriendId", PlayerPrefs.GetString("friendId"));
        customProperties.Add("gameType", GameController.SelectedGameType);
        roomOptions.customRoomProperties = customProperties;
        roomOptions.CustomRoomPropertiesForLobby = new string[] { "creator","creatorFriendId", "gameType" };
        this.offlineCustomProperties = customProperties;
        PhotonNetwork.CreateRoom(null, roomOptions, null, LobbyManager.expectedUsers);
    }

    /// <summary>
    /// Also reached from OnJoinedRoom with no argument when the room lacks "map". In that case -1
    /// is shown.
    /// </summary>
    void OnPhotonCreateRoomFailed(object[] codeAndMsg = null)
    {
        DebugWindow.PrintMessage("PHOTON OnPhotonCreateRoomFailed", Color.cyan);
        PhotonNetwork.LeaveRoom();
        MenusManager.Instance().OpenMenu(MenuType.START);
        if(codeAndMsg != null && codeAndMsg.Length > 0)
        {
            ConnectionOverlay.Instance().ShowJoinFailPrompt((short)codeAndMsg[0]);
        }
        else
        {
            ConnectionOverlay.Instance().ShowJoinFailPrompt(-1);
        }
    }

    /// <summary>
    /// Offline rooms read back the properties saved when they were created.
    /// </summary>
    public override void OnJoinedRoom()
    {
        DebugWindow.PrintMessage("PHOTON OnJoinedRoom", Color.cyan);
        ExitGames.Client.Photon.Hashtable properties;
        if (IsInOfflineMode())
        {
            properties = this.offlineCustomProperties;
        }
        else
        {
            properties = PhotonNetwork.room.customProperties;
        }
        if(properties != null && properties.ContainsKey("map"))
        {
            // Network message dispatch is paused while the settings are applied and the level
            // loads. WaitThenUnpauseMessageQueue resumes it two frames later, and UpdateStatus
            // publishes the new room to friends in between.
            NetworkManagerTorrinex.PauseMessageQueue();
            if(properties.ContainsKey("settings"))
            {
                ServerSideSettings.ParseRoomSettings((string)properties["settings"]);
            }
            LevelManager.LoadLevel((Level)properties["map"]);
            NetworkManagerTorrinex.Instance().UpdateStatus();
            StartCoroutine(this.WaitThenUnpauseMessageQueue());
        }
        else
        {
            OnPhotonCreateRoomFailed();
        }
    }

    /// <summary>
    /// Republishes presence so friends see that this player has left the room.
    /// </summary>
    public override void OnLeftRoom()
    {
        DebugWindow.PrintMessage("PHOTON OnLeftRoom", Color.cyan);
        NetworkManagerTorrinex.Instance().UpdateStatus();
    }

    #endregion

    #region Offline and Stealth

    /// <summary>
    /// The stealth flag is set before the disconnect so that the failure callbacks see it and skip
    /// their retries. In stealth IsInOfflineMode stays false, so the status published here still
    /// says online.
    /// </summary>
    public void EnterOfflineMode(bool goStealth = false)
    {
        stealthMode = goStealth;
        this.Disconnect();
        PhotonNetwork.offlineMode = true;
        NetworkManagerTorrinex.Instance().UpdateStatus();
    }

    /// <summary>
    /// Does nothing unless offline mode is on. Otherwise it clears stealth, turns offline mode off
    /// and connects at the end of the frame.
    /// </summary>
    public void ExitOfflineMode()
    {
        if(!PhotonNetwork.offlineMode)
        {
            return;
        }
        stealthMode = false;
        PhotonNetwork.offlineMode = false;
        StartCoroutine(this.WaitThenConnect());
    }

    IEnumerator WaitThenConnect()
    {
        yield return new WaitForEndOfFrame();
        this.Connect();
    }

    /// <summary>
    /// Stealth counts as online. For example, after EnterOfflineMode(true),
    /// PhotonNetwork.offlineMode is true but this returns false.
    /// </summary>
    public static bool IsInOfflineMode()
    {
        if(stealthMode)
        {
            return false;
        }
        return PhotonNetwork.offlineMode;
    }

    public static bool IsInStealthMode()
    {
        return stealthMode;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Waits two end-of-frame points after the level load begins before resuming messages.
    /// </summary>
    IEnumerator WaitThenUnpauseMessageQueue()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        NetworkManagerTorrinex.UnpauseMessageQueue();
    }

    static void PauseMessageQueue()
    {
        if (PhotonNetwork.isMessageQueueRunning)
        {
            PhotonNetwork.isMessageQueueRunning = false;
        }
    }

    static void UnpauseMessageQueue()
    {
        if (!PhotonNetwork.isMessageQueueRunning)
        {
            PhotonNetwork.isMessageQueueRunning = true;
        }
    }

    /// <summary>
    /// Waits until the end of the frame, then runs onNotFound when it is not null. No path in this
    /// body runs onFound.
    /// </summary>
    IEnumerator CheckVersionThen(System.Action onFound, System.Action onNotFound)
    {
        yield return new WaitForEndOfFrame();
        if (onNotFound != null)
        {
            onNotFound();
        }
    }

    IEnumerator WaitThenDo(float waitTime, System.Action action)
    {
        yield return new WaitForSeconds(waitTime);
        if (action != null)
        {
            action();
        }
    }
    #endregion

    /// <summary>
    /// For example, gameVersion "0.1" gives "0.1_AND" when split is true and "0.1" when it is
    /// false. An idle connection on a different version reconnects at once, while inside a room the
    /// change applies at the next Connect.
    /// </summary>
    public void SplitPlay(bool split)
    {
        if (split)
        {
            this.splitPlayGameVersion = string.Format("{0}_AND", this.gameVersion);
        }
        else
        {
            this.splitPlayGameVersion = this.gameVersion;
        }
        if(PhotonNetwork.connected && !PhotonNetwork.inRoom && !string.Equals(PhotonNetwork.gameVersion, this.splitPlayGameVersion))
        {
            PhotonNetwork.Disconnect();
            PhotonNetwork.gameVersion = this.splitPlayGameVersion;
            this.Connect();
        }
    }

    /// <summary>
    /// Builds a JSON-style string array by hand. Ids "a" and "b" give ["a","b"], and an empty list
    /// gives [].
    /// </summary>
    public string FriendsListMarshalled()
    {
        string ret ="[";
        for(int i=0;i<this.friendsList.friendIds.Length;i++)
        {
            if(i < this.friendsList.friendIds.Length -1)
            {
                ret += string.Format("\"{0}\",",this.friendsList.friendIds[i]);
            }
            else
            {
                ret += string.Format("\"{0}\"", this.friendsList.friendIds[i]);
            }
        }
        ret += "]";
        return ret;
    }
    /// <summary>
    /// Publishes the party id and member count on the local Photon player.
    /// ClearLobbyCustomPlayerProperties writes an empty id and a size of 1 for a player without a
    /// party.
    /// </summary>
    public void SetLobbyCustomPlayerProperties(LobbyManager.GameLobby gameLobby)
    {
        var hash = new ExitGames.Client.Photon.Hashtable();  // using PUN's implementation of Hashtable
        hash.Add("partyId", gameLobby.id);
        hash.Add("partySize", gameLobby.players.Count);

        PhotonNetwork.SetPlayerCustomProperties(hash);
    }
    public void ClearLobbyCustomPlayerProperties()
    {
        var hash = new ExitGames.Client.Photon.Hashtable();  // using PUN's implementation of Hashtable
        hash.Add("partyId", string.Empty);
        hash.Add("partySize", 1);

        PhotonNetwork.SetPlayerCustomProperties(hash);
    }
}
