/*
 * Shows Photon's online player count and the number of players in rooms in a UI text, refreshing
 * it on enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerCount : MonoBehaviour {
    [SerializeField]
    private Text text;

    private void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        text.text = PhotonNetwork.countOfPlayers.ToString() + " Players Online (" + PhotonNetwork.countOfPlayersInRooms.ToString() + " In Battle)";
    }
}
