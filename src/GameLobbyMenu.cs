/*
 * Drives the game lobby screen from LobbyManager callbacks received through the listener
 * interface. Show and hide toggle this menu and the matchmaking menu, while the connecting,
 * connected and failed calls swap a full-screen message cover. State changes rebuild the player
 * list, the counts, the ready button and the game type label. Matchmaking changes drive a partial
 * cover that can show a countdown. The lobby id stored by each state change becomes the channel
 * that SendChatMessage publishes to. Incoming chat lines are appended to a scroll view, which is
 * then snapped to the bottom.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameLobbyMenu : MonoBehaviour, IGameLobbyListener
{
    [SerializeField]
    Color readyButtonOffColor = Color.red;
    [SerializeField]
    Color readyButtonOnColor = Color.green;
    [SerializeField]
    Image readyButtonImage;
    [SerializeField]
    Text readyButtonText;
    [SerializeField]
    GameObject readyButton;
    [SerializeField]
    GameLobbyPlayerEntry prototypeEntry;
    [SerializeField]
    Transform contents;
    [SerializeField]
    Text occupancyText;
    [SerializeField]
    Text readyText;
    [SerializeField]
    Text gameCodeText;
    [SerializeField]
    GameObject fullMessageCover;
    [SerializeField]
    Text fullMessageText;
    [SerializeField]
    GameObject partialMessageCover;
    [SerializeField]
    Text partialMessageText;
    [SerializeField]
    GameObject matchmakingMenu;
    [SerializeField]
    Text chatEntryProto;
    [SerializeField]
    InputField chatEntryInput;
    [SerializeField]
    Transform chatContent;
    [SerializeField]
    ScrollRect chatScroll;
    [SerializeField]
    GameObject inviteOnlyCheck;
    [SerializeField]
    GameObject botsOnlyCheck;
    [SerializeField]
    GameObject inviteButton;
    [SerializeField]
    Text gameTypeText;

    /// <summary>
    /// Last lobby id reported by a state change. It is used as the chat channel.
    /// </summary>
    string gameLobbyId;

    /// <summary>
    /// The local player's id, read once in Start and used to put this player first in the list.
    /// </summary>
    string myFriendId;

    /// <summary>
    /// Word-list sources passed to the bad-word filter when chat is sent.
    /// </summary>
    string[] badWordSources = { "english", "_global", "iana" };

    private void Start()
    {
        myFriendId = PlayerPrefs.GetString("friendId");

        readyButtonText.text = Localizer.String("gr_280", true);

        readyButton.SetActive(false);

        // Chat filtering
        chatEntryInput.onValidateInput += delegate (string input, int charIndex, char addedChar)
        {
            // Returning '\0' from onValidateInput makes the InputField drop the character. Typed
            // text therefore cannot open or close rich-text tags, which matters because chat lines
            // are shown as rich text.
            if (addedChar == '<' || addedChar == '>')
            {
                return '\0';
            }
            else
            {
                return addedChar;
            }
        };
    }

    private void OnEnable()
    {
        // Clears the labels so values from a previous lobby do not show before the next state
        // change arrives.
        readyText.text = gameCodeText.text =
            occupancyText.text = gameTypeText.text = string.Empty;
    }

    private void OnDisable()
    {
        // Player entries and chat lines from the last session are destroyed on disable. The
        // prototypes are kept for reuse.
        foreach (Transform t in contents)
        {
            if (t == contents
                || t == prototypeEntry.transform) continue;

            Destroy(t.gameObject);
        }
        foreach(Transform t in chatContent)
        {
            if (t == chatContent
                || t == chatEntryProto.transform) continue;

            Destroy(t.gameObject);
        }
    }

    public void OnGameLobbyShow()
    {
        matchmakingMenu.SetActive(true);
        gameObject.SetActive(true);
    }

    public void OnGameLobbyHide(bool quitMatchmaking = false)
    {
        if (quitMatchmaking)
        {
            matchmakingMenu.SetActive(false);
        }
        gameObject.SetActive(false);
        // Resets the ready button to its off look, so a later show starts unreadied.
        readyButtonImage.color = readyButtonOffColor;
        readyButtonText.text = Localizer.String("gr_280", true);
        readyButton.SetActive(false);
    }

    public void OnGameLobbyConnecting()
    {
        partialMessageCover.SetActive(false);
        fullMessageCover.SetActive(true);
        fullMessageText.text = string.Format("{0}...", Localizer.String("gr_38", false));
    }

    public void OnGameLobbyConnected()
    {
        partialMessageCover.SetActive(false);
        fullMessageCover.SetActive(false);
        fullMessageText.text = string.Empty;
    }

    // Join failed callback
    public void OnGameLobbyFailed(string msg)
    {
        readyButton.SetActive(false);
        partialMessageCover.SetActive(false);
        fullMessageCover.SetActive(true);
        fullMessageText.text = msg;
    }

    public void OnGameLobbyStateChanged(LobbyManager.GameLobby gameLobby)
    {
        gameLobbyId = gameLobby.id;
        gameCodeText.text = gameLobbyId;

        // The ready button stays hidden while the lobby is still connecting.
        readyButton.SetActive(!gameLobby.connecting);
        if (gameLobby.ready)
        {
            readyButtonImage.color = readyButtonOnColor;
            readyButtonText.text = Localizer.String("gr_280", true);
        }
        else
        {
            readyButtonImage.color = readyButtonOffColor;
            readyButtonText.text = Localizer.String("gr_280", true);
        }

        inviteOnlyCheck.SetActive(gameLobby.inviteOnly);
        botsOnlyCheck.SetActive(gameLobby.botsOnly);

        // Can't do anything else while joining
        if (gameLobby.joining) return;

        // Get all players and sort
        List<LobbyManager.PlayerInfo> players = new List<LobbyManager.PlayerInfo>(gameLobby.players.Values);
        // The local player sorts first. Other players are ordered by id with string.Compare, which
        // follows the current culture's rules.
        players.Sort((p1, p2) =>
        {
            // Player always first
            if (string.Equals(p1.id, myFriendId)) return -1;
            if (string.Equals(p2.id, myFriendId)) return 1;

            return string.Compare(p1.id, p2.id);
        });

        // Destroy old entries
        foreach (Transform t in contents)
        {
            if (t == contents
                || t == prototypeEntry.transform) continue;

            Destroy(t.gameObject);
        }

        // Create new player entries
        int numReady = 0;
        // Ready players are counted while the entries are rebuilt, and the count feeds the ready
        // label below.
        foreach (LobbyManager.PlayerInfo info in players)
        {
            if (info.ready) numReady++;

            GameLobbyPlayerEntry e = GameObject.Instantiate(
                prototypeEntry.gameObject,
                contents)
                .GetComponent<GameLobbyPlayerEntry>();
            e.Populate(info);
        }

        // Example: 3 players with 2 ready and capacity 4 give "3/4" and "2/4", each passed into
        // its localized string.
        occupancyText.text = Localizer.String("gr_281", false, string.Format("{0}/{1}", gameLobby.players.Count, gameLobby.capacity));
        readyText.text = Localizer.String("gr_282", false, string.Format("{0}/{1}", numReady, gameLobby.capacity));

        // Set game mode text
        switch (gameLobby.gameType)
        {
            case GameType.SOLO:
                gameTypeText.text = Localizer.String("gr_310", true);
                break;
            case GameType.DUO:
                gameTypeText.text = Localizer.String("gr_311", true);
                break;
            case GameType.SQUAD:
                gameTypeText.text = Localizer.String("gr_312", true);
                break;
            default:
                // Any other game type leaves the label empty.
                gameTypeText.text = string.Empty;
                break;
        }

        // Disable if we're full
        inviteButton.SetActive(gameLobby.players.Count < gameLobby.capacity);

    }

    public void OnGameLobbyMatchmakingChanged(LobbyManager.GameLobby gameLobby)
    {
        // A null lobby is ignored, and the covers stay as they were.
        if (gameLobby == null) return;

        // Joining takes precedence over matchmaking, and both states show the partial cover rather
        // than the full one.
        if (gameLobby.joining)
        {
            fullMessageCover.SetActive(false);
            partialMessageCover.SetActive(true);
            partialMessageText.text = Localizer.String("gr_301", true);
        }
        else if (gameLobby.matchmaking)
        {
            if (gameLobby.matchmakingCountdown > 0f)
            {
                fullMessageCover.SetActive(false);
                partialMessageCover.SetActive(true);
                // CeilToInt rounds up, so 2.3 seconds left shows 3. The last number shown is 1,
                // not 0.
                partialMessageText.text = Localizer.String("gr_285", true, Mathf.CeilToInt(gameLobby.matchmakingCountdown).ToString());
            }
            else
            {
                // Once the countdown reaches zero, the partial cover stays up with no text.
                fullMessageCover.SetActive(false);
                partialMessageCover.SetActive(true);
                partialMessageText.text = string.Empty;
            }
        }
        else
        {
            fullMessageCover.SetActive(false);
            partialMessageCover.SetActive(false);
            partialMessageText.text = string.Empty;
        }
    }

    public void CopyGameLobbyCodeToClipboard()
    {

    }

    public void SendGameLobbyInvite()
    {

    }

    void FinishedInvite(VoxelBusters.NativePlugins.eShareResult _result)
    {

    }

    public void SendChatMessage()
    {
        if (string.IsNullOrEmpty(chatEntryInput.text)) return;

        // Matched bad words are masked before publishing, and only the filtered text is sent.
        string goodChat = Crosstales.BadWord.MultiManager.ReplaceAll(chatEntryInput.text, Crosstales.BadWord.ManagerMask.BadWord, badWordSources);

        NetworkManagerTorrinex.Instance().PublishMessage(
            gameLobbyId,
            goodChat);

        // The field is cleared after sending so it is ready for the next line.
        chatEntryInput.text = string.Empty;
    }

    public void OnGameLobbyChatMessage(string sender, string message, bool highlight)
    {
        // The sender is shown in bold, and highlighted messages are wrapped in a white color tag.
        // Activating the clone makes it visible whatever the prototype's active state is.
        Text t = GameObject.Instantiate(chatEntryProto, chatContent).GetComponent<Text>();
        t.text = string.Format(
            "{0}<b>{1}</b>: {2}{3}",
            highlight ? "<color=white>" : string.Empty,
            sender,
            message,
            highlight ? "</color>" : string.Empty);
        t.gameObject.SetActive(true);

        StartCoroutine(SnapChatToBottom());
    }

    IEnumerator SnapChatToBottom()
    {
        // Waiting several frames lets the layout take in the new line before scrolling. A vertical
        // normalized position of 0 is the bottom of the scroll view.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        chatScroll.verticalNormalizedPosition = 0;
    }
}
