using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MatchmakingPanel : MonoBehaviour
{
    [SerializeField] FriendEntry prototypeEntry;
    [SerializeField] Transform contents;

    [SerializeField] GameObject divider_lobby;
    [SerializeField] GameObject divider_online;
    [SerializeField] GameObject divider_ingame;
    [SerializeField] GameObject divider_offline;
    [SerializeField] GameObject divider_version;

    [SerializeField] GameObject friendInfoPanel;
    [SerializeField] Text infoFriendNameText;
    [SerializeField] Text removeFriendText;
    [SerializeField] GameObject removeFriendPanel;

    [SerializeField] GameObject defaultText;

    NetworkManagerTorrinex.FriendStatus infoFriendStatus;

    List<NetworkManagerTorrinex.FriendStatus> friendStatuses = new List<NetworkManagerTorrinex.FriendStatus>();
    
    void Start()
    {

    }

    void OnEnable()
    {
        //  Subscribe to friend status events
        NetworkManagerTorrinex.onFriendStatusesChanged += RefreshList;

        //  Force a refresh of the friends list so that we are not waiting for the next update cycle
        NetworkManagerTorrinex.Instance().ForceFriendStatusesUpdate();
    }

    void OnDisable()
    {
        //  Unsubscribe to friend status events
        NetworkManagerTorrinex.onFriendStatusesChanged -= RefreshList;
    }

    void OnApplicationPause(bool pause)
    {
        //  When the application resumes, force a refresh of the friends list
        if (!pause)
            NetworkManagerTorrinex.Instance().ForceFriendStatusesUpdate();
    }

    void OnApplicationFocus(bool focus)
    {
        //  When the application gains focus, force a refresh of the friends list
        if (focus)
            NetworkManagerTorrinex.Instance().ForceFriendStatusesUpdate();
    }

    public void RefreshList(Dictionary<string, NetworkManagerTorrinex.FriendStatus> statuses)
    {
        // The event can fire while this panel is inactive in the hierarchy. In that case the
        // rebuild is skipped until OnEnable forces a fresh update.
        if (!gameObject.activeSelf)
            return;

        //  Hide the dividers while the list is being generated
        divider_lobby.SetActive(false);
        divider_online.SetActive(false);
        divider_ingame.SetActive(false);
        divider_offline.SetActive(false);
        divider_version.SetActive(false);

        //  Destroy all friend list entries
        foreach (Transform child in contents)
        {
            // The template, the dividers and the container itself persist across rebuilds. Only
            // generated entries are destroyed.
            if (child == contents
                || child == prototypeEntry.transform
                || child == divider_lobby.transform
                || child == divider_online.transform
                || child == divider_ingame.transform
                || child == divider_offline.transform
                || child == divider_version.transform)
                continue;

            // Destroy is deferred until the end of the frame, so old entries still exist while the
            // new ones are added below them.
            Destroy(child.gameObject);
        }

        //  Make a List<FriendStatus> out of the dictionary
        friendStatuses.Clear();
        // The reused list is refilled from the dictionary values, so it holds only the latest
        // snapshot.
        friendStatuses.AddRange(statuses.Values);

        //  Sort the friends list
        friendStatuses.Sort(delegate (NetworkManagerTorrinex.FriendStatus x, NetworkManagerTorrinex.FriendStatus y) {
            //  Same version go first
            if (x.VersionMatch() && !y.VersionMatch())
                return -1;
            else if (!x.VersionMatch() && y.VersionMatch())
                return 1;
            //  Those in the lobby go next
            else if (x.InGameLobby() && y.InGameLobby() == false)
                return -1;
            else if (!x.InGameLobby() && y.InGameLobby())
                return 1;
            //  Those who are online
            else if (x.isOnline && !y.isOnline)
                return -1;
            else if (!x.isOnline && y.isOnline)
                return 1;
            //  Those not in a match get first shot
            else if (!x.Ingame() && y.Ingame())
                return -1;
            else if (x.Ingame() && !y.Ingame())
                return 1;
            //  Then sort by alphabetical order
            
            return string.Compare(x.displayName, y.displayName);
        });

        // Each divider is shown at most once: before the first friend of its group in sorted
        // order.
        bool doneWithDivider_lobby = false;
        bool doneWithDivider_online = false;
        bool doneWithDivider_ingame = false;
        bool doneWithDivider_offline = false;
        bool doneWithDivider_version = false;

        //  Create friend list entries
        foreach (NetworkManagerTorrinex.FriendStatus friendStatus in friendStatuses)
        {
            //  Create the necessary dividers
            if (!doneWithDivider_lobby && friendStatus.isOnline && friendStatus.InGameLobby() && friendStatus.VersionMatch())
            {
                // Moving a divider to the end places it right after the entries already created
                // and before the friend about to be added.
                divider_lobby.SetActive(true);
                divider_lobby.transform.SetAsLastSibling();
                doneWithDivider_lobby = true;
            }
            else if (!doneWithDivider_online && friendStatus.isOnline && !friendStatus.Ingame() && !friendStatus.InGameLobby() && friendStatus.VersionMatch())        //    Friend is online outside a match
            {
                divider_online.SetActive(true);
                divider_online.transform.SetAsLastSibling();
                doneWithDivider_online = true;
            }
            else if (!doneWithDivider_ingame && friendStatus.isOnline && friendStatus.Ingame() && !friendStatus.InGameLobby() && friendStatus.VersionMatch())     //    Friend is online and in a match
            {
                divider_ingame.SetActive(true);
                divider_ingame.transform.SetAsLastSibling();
                doneWithDivider_ingame = true;
            }
            else if (!doneWithDivider_offline && !friendStatus.isOnline && friendStatus.VersionMatch())     //    Friend is offline
            {
                divider_offline.SetActive(true);
                divider_offline.transform.SetAsLastSibling();
                doneWithDivider_offline = true;
            }
            else if (!doneWithDivider_version && !friendStatus.VersionMatch())
            {
                divider_version.SetActive(true);
                divider_version.transform.SetAsLastSibling();

                doneWithDivider_version = true;
            }

            // Entries are appended in sorted order, so sibling order follows the sort.
            FriendEntry fe = Instantiate(prototypeEntry.gameObject, contents).GetComponent<FriendEntry>();
            fe.Populate(friendStatus);
        }

        // The placeholder is shown only when there are no friends at all.
        defaultText.SetActive(friendStatuses.Count == 0);
    }

    public void ViewFriendInfo(NetworkManagerTorrinex.FriendStatus friendStatus)
    {
        infoFriendStatus = friendStatus;

        // A null status leaves the panel as it was, yet it is still stored, so a later remove call
        // does nothing.
        if (infoFriendStatus != null)
        {
            friendInfoPanel.SetActive(true);
            removeFriendPanel.SetActive(false);

            infoFriendNameText.text = infoFriendStatus.displayName;
            // The localized removal prompt takes the friend's display name as an argument.
            removeFriendText.text = Localizer.String("gr_265", false, infoFriendStatus.displayName);
        }
    }

    public void RemoveInfoFriend()
    {
        if (infoFriendStatus == null)
            return;

        //  Remove the friend
        NetworkManagerTorrinex.Instance().RemoveFriend(infoFriendStatus.friendId);

        //  Close the panel
        friendInfoPanel.SetActive(false);
    }
}
