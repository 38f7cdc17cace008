/*
 * Friends menu that lists friend statuses and asks for confirmation before adding or removing a
 * friend. Populate sorts the list and rebuilds one row per friend from a hidden template, but only
 * while the menu is showing. An add request that arrives while the menu is hidden is held and
 * prompted when the menu next opens. One yes/no prompt stores two actions and clears both after
 * either answer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuFriends : Menu {
    static MenuFriends menuFriends;

    [SerializeField]
    GameObject prompt;
    [SerializeField]
    Text promptText;

    [SerializeField]
    GameObject instructionsText;

    [SerializeField]
    Transform content;
    [SerializeField]
    FriendEntry protoEntry;

    /// <summary>
    /// Add request waiting for the menu to open; it is cleared as soon as it is prompted.
    /// </summary>
    NetworkManagerTorrinex.FriendStatus friendToPromptStatus;

    void Awake()
    {
        base.Awake();
        menuFriends = this;
        // The template is hidden, so it never shows and Populate's search for active rows never
        // destroys it.
        protoEntry.gameObject.SetActive(false);
    }

    public static MenuFriends Instance()
    {
        return menuFriends;
    }

    public override void OpenMenu()
    {
        base.OpenMenu();

        JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.BOTTOM);

        if (friendToPromptStatus != null)
        {
            PromptAddFriend(friendToPromptStatus);
        }
    }

    public override void CloseMenu()
    {
        base.CloseMenu();
    }

    public void Populate(List<NetworkManagerTorrinex.FriendStatus> statusList)
    {
        // A list that arrives while the menu is hidden is dropped, not queued.
        if (!menuObj.activeSelf) return;

        // Order: online before offline, known names before "unknown", this game's version before
        // others, then by version string, then by display name. Example: an online friend on
        // another version sorts above an offline friend on this version.
        statusList.Sort((NetworkManagerTorrinex.FriendStatus s1, NetworkManagerTorrinex.FriendStatus s2) =>
        {
            if (s1.isOnline && !s2.isOnline) return -1;
            else if (!s1.isOnline && s2.isOnline) return 1;

            if (String.Equals(s1.displayName, "unknown") && !String.Equals(s2.displayName, "unknown")) return 1;
            else if (!String.Equals(s1.displayName, "unknown") && String.Equals(s2.displayName, "unknown")) return -1;

            if (String.Equals(s1.gameVersion, NetworkManagerTorrinex.Instance().GameVersion()) && !String.Equals(s2.gameVersion, NetworkManagerTorrinex.Instance().GameVersion())) return -1;
            else if (!String.Equals(s1.gameVersion, NetworkManagerTorrinex.Instance().GameVersion()) && String.Equals(s2.gameVersion, NetworkManagerTorrinex.Instance().GameVersion())) return 1;

            // Versions compare as strings, so "10" sorts before "9".
            if (String.Compare(s1.gameVersion, s2.gameVersion) < 0) return -1;
            else if (String.Compare(s1.gameVersion, s2.gameVersion) > 0) return 1;

            return String.Compare(s1.displayName, s2.displayName);
        });

        instructionsText.SetActive(statusList.Count == 0);

        // Only active rows are found, so the previous rows are destroyed while the hidden template
        // survives.
        foreach (var t in GetComponentsInChildren<FriendEntry>(false))
        {
            Destroy(t.gameObject);
        }

        foreach (var s in statusList)
        {
            var t = Instantiate(protoEntry, content);
            t.gameObject.SetActive(true);
            t.Populate(s);
        }
    }

    public void PromptRemoveFriend(NetworkManagerTorrinex.FriendStatus friendStatus)
    {
        if (friendStatus == null) return;

        // The no action is empty, so declining only closes the prompt.
        Prompt(Localizer.String("gr_265", false, new string[0]), () =>
        {
            NetworkManagerTorrinex.Instance().RemoveFriend(friendStatus.friendId);
        }, () =>
        {
        });
    }

    public void PromptAddFriend(NetworkManagerTorrinex.FriendStatus friendStatus)
    {
        if (friendStatus == null) return;

        // While the menu is hidden, the request is stored, replacing any earlier one, and OpenMenu
        // prompts it later.
        if (!menuObj.activeSelf)
        {
            friendToPromptStatus = friendStatus;
            return;
        }
        else
        {
            friendToPromptStatus = null;
        }

        Prompt(Localizer.String("gr_266", false, friendStatus.displayName), () =>
        {
            // The status is saved as JSON under "friendStatus:" followed by the friend id, before
            // the add request goes out with no display name.
            var key = string.Format("friendStatus:{0}", friendStatus.friendId);
            PlayerPrefs.SetString(key, JsonUtility.ToJson(friendStatus));
            NetworkManagerTorrinex.Instance().AddFriend(friendStatus.friendId, null);
        }, () =>
        {
        });
    }

    Action promptYesAction;
    Action promptNoAction;
    /// <summary>
    /// A new prompt replaces the actions of one still open, so only the answers to the latest
    /// question run.
    /// </summary>
    void Prompt(string message, Action onYes, Action onNo)
    {
        promptText.text = message;
        promptYesAction = onYes;
        promptNoAction = onNo;
        prompt.SetActive(true);
    }

    public void OnPromptYes()
    {
        prompt.SetActive(false);
        // The action runs once and is then cleared, so a second press without a new prompt does
        // nothing.
        if (promptYesAction != null) promptYesAction();
        promptYesAction = null;
        promptNoAction = null;
    }

    public void OnPromptNo()
    {
        prompt.SetActive(false);
        if (promptNoAction != null) promptNoAction();
        promptYesAction = null;
        promptNoAction = null;
    }
}
