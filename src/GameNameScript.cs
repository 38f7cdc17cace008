/*
 * Labels the current game each time the object is enabled, using a fixed offline text or the
 * Photon room name when online.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameNameScript : MonoBehaviour
{
    [SerializeField]
    Text text;

    private void OnEnable()
    {
        if (NetworkManagerTorrinex.IsInOfflineMode())
        {
            text.text = "Offline Mode";
        }
        else
        {
            Room room = PhotonNetwork.room;

            if (room == null)
            {
                // With no room, the label hides itself and stays hidden until something re-enables
                // it.
                gameObject.SetActive(false);
            }
            else
            {
                text.text = "Game: " + room.Name;
            }
        }
    }
}
