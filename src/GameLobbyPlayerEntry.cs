/*
 * Shows one lobby player's name, an away marker and a ready check. It also offers an add-friend
 * button that passes the stored player's id and name to the network manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameLobbyPlayerEntry : MonoBehaviour
{
    [SerializeField]
    Text text;
    [SerializeField]
    GameObject checkMark;
    [SerializeField]
    GameObject addFriendButton;

    LobbyManager.PlayerInfo playerInfo;

    public void Populate(LobbyManager.PlayerInfo playerInfo)
    {
        this.playerInfo = playerInfo;

        text.text = string.Format(
            "{0}{1}",
            playerInfo.name,
            playerInfo.away ? " (away)" : string.Empty);
        checkMark.SetActive(playerInfo.ready);
        // The button appears only for other players (compared against the friend id saved in
        // PlayerPrefs) who are not already friends.
        addFriendButton.SetActive(
            !string.Equals(
                playerInfo.id,
                PlayerPrefs.GetString("friendId"))
            && !NetworkManagerTorrinex.Instance().IsFriend(playerInfo.id));
        gameObject.SetActive(true);
    }

    public void AddFriend()
    {
        // Does nothing until Populate has stored a player.
        if (playerInfo == null) return;

        NetworkManagerTorrinex.Instance().AddFriend(
            playerInfo.id,
            playerInfo.name);
    }
}
