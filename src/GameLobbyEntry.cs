/*
 * Displays one game lobby as a list row and joins that lobby when Join is called. Join does
 * nothing until Populate has stored a lobby id.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameLobbyEntry : MonoBehaviour
{
    [SerializeField]
    Text text;
    
    string gameLobbyId;

    public void Populate(LobbyManager.GameLobbyInfo gameLobbyInfo)
    {
        // Example: playerName "Host", id "X1", occupancy 2 and capacity 4 give "Host (X1 2/4)".
        text.text = string.Format(
            "{0} ({1} {2}/{3})",
            gameLobbyInfo.playerName,
            gameLobbyInfo.id,
            gameLobbyInfo.occupancy,
            gameLobbyInfo.capacity);
        gameLobbyId = gameLobbyInfo.id;
        gameObject.SetActive(true);
    }

    public void Join()
    {
        if (!string.IsNullOrEmpty(gameLobbyId))
        {
            LobbyManager.Instance().TryGameLobby(gameLobbyId, true, GameType.COUNT);
        }
    }
}
