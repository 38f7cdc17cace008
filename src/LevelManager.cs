using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Manages level loading. Tries to be network-friendly, since it uses Photon networking features if in Multiplayer.
/// </summary>
public class LevelManager
{
    /// <summary>
    /// COUNT means no host map has been chosen yet.
    /// </summary>
    private static Level hostLevel = Level.COUNT;

    /// <summary>
    /// Use Unity level loading to load a Level. Go back to the start menu if we are asked to load a non-existent
    /// level!
    /// </summary>
    /// <param name="level">Level to load.</param>
    public static void LoadLevel(Level level)
    {
        switch (level)
        {
            case Level.MAP1:
                SceneManager.LoadScene("battleMap1");
                break;
            case Level.MAP2:
                SceneManager.LoadScene("battleMap2");
                break;
            case Level.MAP3:
                SceneManager.LoadScene("battleMap3");
                break;
            case Level.MAP4:
                SceneManager.LoadScene("battleMap4");
                break;
            case Level.TUTORIAL:
                SceneManager.LoadScene("Tutorial");
                break;
            // For any other level, including COUNT, the player leaves the room and returns to the
            // start menu.
            default:
                ConnectionOverlay.Instance().HideAll();
                PhotonNetwork.LeaveRoom();
                MenusManager.Instance().OpenMenu(MenuType.START);
                break;
        }
    }

    /// <summary>
    /// Return the next Level for the host to start, or random one if now level is explicitly defined.
    /// Keeps it as a private variable, so the host may request to start up a game multiple times before
    /// another host logs in.
    /// </summary>
    /// <returns>Level that is next in line to host.</returns>
    public static int HostLevel()
    {
        // The first call picks a random map from 0 to 3. Later calls rotate through the four, for
        // example 2, 3, 0, 1.
        if (hostLevel == Level.COUNT)
        {
            hostLevel = (Level) Random.Range(0, (int)Level.COUNT);
        }
        
        int toReturn = (int)hostLevel;

        // Moves to the next map, wrapping after 3, so repeated hosting cycles through the maps.
        hostLevel = (Level) ((int)(hostLevel + 1) % (int)Level.COUNT);

        return toReturn;
    }
}
