/*
 * Shows the friend list as invite entries cloned from a prototype, grouped under four section
 * dividers. While enabled, the panel listens for friend-status changes. It asks the network
 * manager for a fresh update on enable, and again whenever the app resumes or regains focus. Each
 * update runs RefreshList, which sorts the statuses and rebuilds the entries. ShowInvite flashes a
 * confirmation message that Update then fades out over the following frames.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameInvitePanel : MonoBehaviour
{
    /// <summary>
    /// White with zero alpha: the fade target and the resting state of the invite message.
    /// </summary>
    Color clearText = new Color(1f, 1f, 1f, 0f);

    [SerializeField]
    Transform contents;
    [SerializeField]
    GameInviteEntry prototypeEntry;
    [SerializeField]
    GameObject divider_joined;
    [SerializeField]
    GameObject divider_available;
    [SerializeField]
    GameObject divider_unavailable;
    [SerializeField]
    GameObject divider_version;
    [SerializeField]
    Text invitedText;


    /// <summary>
    /// Reused buffer that RefreshList clears and refills, so it holds only the latest snapshot.
    /// </summary>
    List<NetworkManagerTorrinex.FriendStatus> friendStatuses = new List<NetworkManagerTorrinex.FriendStatus>();

    private void Start()
    {
        invitedText.text = string.Empty;
        invitedText.color = clearText;
    }

    private void Update()
    {
        // Lerping a fixed fraction per frame approaches transparent without landing on it exactly,
        // so fading stops once Unity's approximate color equality treats the color as clear. At 60
        // fps, 2 * deltaTime is about 0.033, so alpha shrinks by roughly 3% per frame.
        if (invitedText.color != clearText)
        {
            invitedText.color = Color.Lerp(invitedText.color, clearText, 2 * Time.deltaTime);
        }
    }

    private void OnEnable()
    {
        // Subscribing before forcing the update means a status callback raised by that update is
        // not missed.
        NetworkManagerTorrinex.onFriendStatusesChanged += RefreshList;
        NetworkManagerTorrinex.Instance().ForceFriendStatusesUpdate();
    }

    private void OnDisable()
    {
        NetworkManagerTorrinex.onFriendStatusesChanged -= RefreshList;
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            NetworkManagerTorrinex.Instance().ForceFriendStatusesUpdate();
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            NetworkManagerTorrinex.Instance().ForceFriendStatusesUpdate();
        }
    }

    public void RefreshList(Dictionary<string, NetworkManagerTorrinex.FriendStatus> statuses)
    {
        // Updates that arrive while this object itself is inactive are ignored, and the existing
        // entries stay as they are.
        if (!gameObject.activeSelf) return;

        // All dividers start hidden. The loop below re-shows only those whose group has at least
        // one friend.
        divider_joined.SetActive(false);
        divider_available.SetActive(false);
        divider_unavailable.SetActive(false);
        divider_version.SetActive(false);

        // The prototype and the dividers are kept for reuse. Every other child is an entry from an
        // earlier refresh.
        foreach (Transform t in contents)
        {
            if (t == contents
                || t == prototypeEntry.transform
                || t == divider_available.transform
                || t == divider_unavailable.transform
                || t == divider_joined.transform
                || t == divider_version.transform) continue;

            Destroy(t.gameObject);
        }

        friendStatuses.Clear();
        friendStatuses.AddRange(statuses.Values);
        // Sort order is: friends in this player's lobby, then friends whose version matches, then
        // friends who can be invited, then display name. The result falls into the same four
        // groups that the dividers mark.
        friendStatuses.Sort((x, y) =>
        {
            if (LobbyManager.Instance().InMyLobby(x) && !LobbyManager.Instance().InMyLobby(y))
            {
                return -1;
            }
            if (!LobbyManager.Instance().InMyLobby(x) && LobbyManager.Instance().InMyLobby(y))
            {
                return 1;
            }
            if (x.VersionMatch() && !y.VersionMatch())
            {
                return -1;
            }
            if (!x.VersionMatch() && y.VersionMatch())
            {
                return 1;
            }
            if (x.CanBeInvited() && !y.CanBeInvited())
            {
                return -1;
            }
            if (!x.CanBeInvited() && y.CanBeInvited())
            {
                return 1;
            }
            return string.Compare(x.displayName, y.displayName);
        });

        bool devidedJoined = false;
        bool devidedAvailable = false;
        bool devidedUnavailable = false;
        bool devidedVersion = false;

        // Each divider is moved to the end of the children just before the first entry of its
        // group is appended, so it sits above that group. Example: sorted [A in lobby, B
        // invitable, C invitable, D version mismatch] gives joined divider, A, available divider,
        // B, C, version divider, D.
        foreach (NetworkManagerTorrinex.FriendStatus status in friendStatuses)
        {
            if (!devidedJoined
                && LobbyManager.Instance().InMyLobby(status))
            {
                divider_joined.SetActive(true);
                devidedJoined = true;
                divider_joined.transform.SetAsLastSibling();
            }
            else if (!devidedAvailable
                && !LobbyManager.Instance().InMyLobby(status)
                && status.CanBeInvited()
                && status.VersionMatch())
            {
                divider_available.SetActive(true);
                devidedAvailable = true;
                divider_available.transform.SetAsLastSibling();
            }
            else if (!devidedUnavailable
                && !LobbyManager.Instance().InMyLobby(status)
                && !status.CanBeInvited()
                && status.VersionMatch())
            {
                divider_unavailable.SetActive(true);
                devidedUnavailable = true;
                divider_unavailable.transform.SetAsLastSibling();
            }
            else if (!devidedVersion
                && !LobbyManager.Instance().InMyLobby(status)
                && !status.VersionMatch())
            {
                divider_version.SetActive(true);
                devidedVersion = true;
                divider_version.transform.SetAsLastSibling();
            }

            // Instantiating with a parent appends the clone as the last child, after any divider
            // that was just moved there.
            GameInviteEntry e = GameObject.Instantiate(
                prototypeEntry.gameObject,
                contents)
                .GetComponent<GameInviteEntry>();
            e.Populate(status);
        }
    }

    public void ShowInvite(string name)
    {
        // Sets the message to full white. Update then fades it back to clear.
        invitedText.text = Localizer.String("gr_305", false, name);
        invitedText.color = Color.white;
    }
}
