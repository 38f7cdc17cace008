/*
 * Turns lobby activity into join-this-game invitations and shows at most one at a time. Room-list
 * updates queue prompts for newly appeared rooms not made by friends. Friend status calls queue
 * friend prompts, either right away for a lobby id or for a named room once it shows up in the
 * room list. Update takes one queued item per frame, friend queue first, drops it if expired, and
 * hands it to whichever of the three prompt views matches the display mode. The prompting flag
 * blocks further prompts until DonePrompting is called, so the prompt views must call it when they
 * close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JoinGamePromptController : Photon.PunBehaviour
{
    /// <summary>
    /// OFF stops Update from showing anything, but room-list updates still keep queuing prompts.
    /// </summary>
    public enum DisplayMode {BOTTOM, START, DEATH, OFF}

    private DisplayMode displayMode = DisplayMode.BOTTOM;
    
    /// <summary>
    /// Holds a single saved mode, so a second SwitchDisplayMode before RestoreDisplayMode
    /// overwrites the first saved value.
    /// </summary>
    private DisplayMode lastDisplayMode;

    [SerializeField]
    private JoinGamePrompt startPrompt;
    
    [SerializeField]
    private JoinGamePrompt deathPrompt;
    
    [SerializeField]
    private JoinGamePrompt bottomPrompt;

    /// <summary>
    /// Snapshot of the previous room list; null until the first update, which only records it.
    /// </summary>
    private List<RoomInfo> roomList;

    private Queue<PromptInfo> queuedPrompts = new Queue<PromptInfo>();
    private Queue<PromptInfo> queuedFriendPrompts = new Queue<PromptInfo>();
    /// <summary>
    /// Keys of the form room name:friend id for the last 10 friend prompts queued, so the same
    /// friend in the same room is not queued again until ten newer keys push it out.
    /// </summary>
    private Queue<string> recentlyQueuedRooms = new Queue<string>();
    
    /// <summary>
    /// True from the moment a prompt is shown until DonePrompting; while set, Update shows nothing
    /// new.
    /// </summary>
    private bool prompting;

    private static JoinGamePromptController _instance;

    public static JoinGamePromptController Instance()
    {
        return _instance;
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // The last instance to wake becomes the shared one.
        _instance = this;
    }

    public void DoFriendPrompt(NetworkManagerTorrinex.FriendStatus friendStatus, string lobbyId = null)
    {
        if (!PhotonNetwork.insideLobby)
            return;

        if (!string.IsNullOrEmpty(lobbyId))
        {
            // A lobby-id invite replaces whatever is on screen and needs no room lookup, since a
            // PromptInfo with a lobby id never expires.
            startPrompt.Clear();
            deathPrompt.Clear();
            bottomPrompt.Clear();
            queuedFriendPrompts.Enqueue(new PromptInfo(null, Time.time, false, 
                true, friendStatus.displayName, lobbyId));
        }
        else
        {
            // The friend's room may not be in the room list yet, so this waits up to 5 seconds for
            // it; if it never appears, nothing is queued.
            StartCoroutine(FindRoomThen(friendStatus.roomName,
                delegate(RoomInfo roomInfo)
                {
                    // Removes any prompt already showing for this room before deciding whether to
                    // queue a new one.
                    KillFriendPrompt(friendStatus);

                    foreach (PromptInfo prompt in queuedFriendPrompts)
                    {
                        if (prompt != null && prompt.roomInfo != null && roomInfo != null &&
                            string.Equals(prompt.roomInfo.Name, roomInfo.Name))
                            return;
                    }

                    string roomString = $"{roomInfo.Name}:{friendStatus.friendId}";
                    if (!recentlyQueuedRooms.Contains(roomString))
                    {
                        recentlyQueuedRooms.Enqueue(roomString);
                        if (recentlyQueuedRooms.Count > 10)
                            recentlyQueuedRooms.Dequeue();
                        // created is true only when the friend made the room, judged by the room's
                        // creatorFriendId property.
                        queuedFriendPrompts.Enqueue(new PromptInfo(roomInfo, Time.time,
                            string.Equals((string)roomInfo.CustomProperties["creatorFriendId"],
                                friendStatus.friendId), true, friendStatus.displayName));
                    }
                }, 5));
        }
    }

    public void KillFriendPrompt(NetworkManagerTorrinex.FriendStatus friendStatus)
    {
        startPrompt.Clear(friendStatus.roomName);
        deathPrompt.Clear(friendStatus.roomName);
        bottomPrompt.Clear(friendStatus.roomName);
    }

    delegate void RoomAction(RoomInfo roomInfo);

    IEnumerator FindRoomThen(string roomName, RoomAction roomAction, float timeout)
    {
        // Checks the list immediately, then once a second; with timeout 5 the last check starts
        // just before start time plus 5.
        float endTime = Time.time + timeout;
        while (Time.time < endTime)
        {
            foreach (RoomInfo info in PhotonNetwork.GetRoomList())
            {
                if (string.Equals(info.Name, roomName))
                {
                    roomAction(info);
                    yield break;
                }
            }

            yield return new WaitForSeconds(1);
        }
    }
    
    public override void OnReceivedRoomListUpdate()
    {
        if (!ServerSideSettings.CurrentSettings().doJoinPrompts || !GameController.gameInvites)
            return;
        
        if (roomList == null)
        {
            // The first update only records the existing rooms, so rooms already open at that
            // point never trigger a prompt.
            roomList = new List<RoomInfo>(PhotonNetwork.GetRoomList());
            return;
        }

        foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList())
        {
            // Only rooms absent from the previous snapshot count as new.
            if (roomInfo != null && !roomList.Contains(roomInfo))
            {
                string creatorFriendId = (string) roomInfo.CustomProperties["creatorFriendId"];

                // Rooms created by friends are left to the friend prompt path.
                if (!string.IsNullOrEmpty(creatorFriendId) &&
                    NetworkManagerTorrinex.Instance().IsFriend(creatorFriendId))
                    continue;
                
                bool okToAdd = true;
                foreach (PromptInfo promptInfo in queuedPrompts)
                {
                    if (string.Equals(promptInfo.roomInfo.Name, roomInfo.Name))
                    {
                        okToAdd = false;
                        break;
                    }
                }

                if (okToAdd)
                {
                    // Non-friend prompts are always marked created and carry no display name.
                    queuedPrompts.Enqueue(new PromptInfo(roomInfo, Time.time, true, false, string.Empty));
                }
            }
        }

        // The snapshot is refreshed after queuing, so the next update compares against this list.
        roomList = new List<RoomInfo>(PhotonNetwork.GetRoomList());
    }

    public class PromptInfo
    {
        public float timestamp;
        public RoomInfo roomInfo;
        public bool created;
        public bool friend;
        public string friendDisplayName;
        public string lobbyId;

        public PromptInfo(RoomInfo info, float time, bool created, bool friend, 
            string friendDisplayName, string lobbyId = null)
        {
            timestamp = time;
            roomInfo = info;
            this.created = created;
            this.friend = friend;
            this.friendDisplayName = friendDisplayName;
            this.lobbyId = lobbyId;
        }

        public bool Expired()
        {
            // Lobby-id prompts never expire.
            if (!string.IsNullOrEmpty(lobbyId))
                return false;
            
            if (roomInfo == null)
                return true;

            // Example: a prompt queued at Time.time 100 expires from 110 on, or sooner if the room
            // is removed, closed or full.
            return roomInfo.removedFromList || !roomInfo.IsOpen || roomInfo.PlayerCount == roomInfo.MaxPlayers ||
                   Time.time >= timestamp + 10;
        }
    }

    private void Update()
    {
        if (prompting || (queuedPrompts.Count == 0 && queuedFriendPrompts.Count == 0) || 
            displayMode == DisplayMode.OFF || PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby ||
            NetworkManagerTorrinex.IsInOfflineMode())
            return;

        // Friend prompts take priority; a frame that dequeues a friend prompt, even an expired
        // one, leaves the regular queue untouched.
        if (queuedFriendPrompts.Count > 0)
        {
            PromptInfo info = queuedFriendPrompts.Dequeue();
            if (info != null && !info.Expired())
            {
                Prompt(info);
            }
            return;
        }
        
        if (queuedPrompts.Count > 0)
        {
            PromptInfo info = queuedPrompts.Dequeue();
            if (info != null && !info.Expired())
            {
                Prompt(info);
            }
        }
    }

    private void Prompt(PromptInfo promptInfo)
    {
        // Rejects room prompts for hidden rooms and prompts with neither a room nor a lobby id.
        if (promptInfo == null || promptInfo.Expired() || promptInfo.roomInfo != null &&
            !promptInfo.roomInfo.IsVisible || string.IsNullOrEmpty(promptInfo.lobbyId) &&
            promptInfo.roomInfo == null)
            return;

        // Skips the local player's own room, identified by a creator property equal to the player
        // name.
        if (promptInfo.roomInfo != null && promptInfo.roomInfo.CustomProperties != null &&
            string.Equals(PhotonNetwork.playerName, (string)promptInfo.roomInfo.CustomProperties["creator"]))
            return;

        // Set only past the checks above, so a rejected prompt leaves it false and Update can try
        // the next item on the following frame.
        prompting = true;
        switch (displayMode)
        {
            case DisplayMode.START:
                startPrompt.Prompt(promptInfo);
                break;
            case DisplayMode.DEATH:
                deathPrompt.Prompt(promptInfo);
                break;
            case DisplayMode.BOTTOM:
                bottomPrompt.Prompt(promptInfo);
                break;
        }
    }

    public void DonePrompting()
    {
        prompting = false;
    }

    public void SwitchDisplayMode(DisplayMode displayMode)
    {
        // Clearing all three views means nothing stays visible in the view being left.
        lastDisplayMode = this.displayMode;
        startPrompt.Clear();
        deathPrompt.Clear();
        bottomPrompt.Clear();
        this.displayMode = displayMode;
    }

    public void RestoreDisplayMode()
    {
        displayMode = lastDisplayMode;
    }
}
