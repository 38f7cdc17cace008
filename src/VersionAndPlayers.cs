/*
 * Cycles a UI label between the game version and an online-player count, driven by a per-frame
 * step counter. Each phase sets the text, fades it in, holds it and fades it out, and after the
 * player count the counter wraps back to the version. The count phase is reached only while online
 * with a high enough adjusted count. Until then the version stays visible and the condition is
 * rechecked every five seconds.
 */
using UnityEngine;
using UnityEngine.UI;


public class VersionAndPlayers : MonoBehaviour
{
    [SerializeField] Text text;

    Job cycleJob;
    Color textOpaqueColor;
    Color textClearColor;

    int step;
    float timeout;
    int playerCount;
    float lastDebug;

    void Awake()
    {
        // The inspector color is kept as the visible target and a zero-alpha copy as the hidden
        // target; the label starts hidden.
        textOpaqueColor = text.color;
        textClearColor = new Color(text.color.r, text.color.g, text.color.b, 0f);

        text.color = textClearColor;
    }

    void Update()
    {
        switch (step)
        {
            case 0:
                // The network manager's version string has "gr" removed before it goes into the
                // localized format.
                text.text = Localizer.String("gr_17", true, NetworkManagerTorrinex.Instance().GameVersion().Replace("gr", string.Empty));
                step++;
                break;
            case 1:
                if (text.color != textOpaqueColor)
                {
                    // Lerping by 5 × deltaTime closes a fixed fraction of the remaining gap each
                    // frame, so the fade eases in. The step ends once the color compares equal to
                    // the opaque color.
                    text.color = Color.Lerp(text.color, textOpaqueColor, 5f * Time.deltaTime);
                }
                else
                {
                    timeout = Time.time + 5f;
                    step++;
                }
                break;
            case 2:
                if (Time.time >= timeout)
                {
                    // The shown count is the network count plus 20, and switching needs at least
                    // 100, so at least 80 real players are required: 85 players shows "105 PLAYERS
                    // ONLINE". Otherwise the timer is pushed 5 seconds ahead and the version stays
                    // up.
                    playerCount = (PhotonNetwork.countOfPlayers + 20);
                    if (PhotonNetwork.connectedAndReady && !NetworkManagerTorrinex.IsInOfflineMode() && playerCount >= 100)
                    {
                        step++;
                    }
                    else
                    {
                        timeout = Time.time + 5f;
                    }
                }
                break;
            case 3:
                // The alpha threshold ends the easing fade, and the color is then snapped fully
                // clear before the text changes.
                if (text.color.a > 0.05f)
                {
                    text.color = Color.Lerp(text.color, textClearColor, 5f * Time.deltaTime);
                }
                else
                {
                    text.color = textClearColor;
                    step++;
                }
                break;
            case 4:
                text.text = string.Format("{0} PLAYER{1} ONLINE", playerCount, playerCount == 1 ? string.Empty : "S");
                step++;
                break;
            case 5:
                if (text.color != textOpaqueColor)
                {
                    text.color = Color.Lerp(text.color, textOpaqueColor, 5f * Time.deltaTime);
                }
                else
                {
                    timeout = Time.time + 5f;
                    step++;
                }
                break;
            case 6:
                if (Time.time >= timeout)
                {
                    step++;
                }
                break;
            case 7:
                if (text.color.a > 0.05f)
                {
                    text.color = Color.Lerp(text.color, textClearColor, 5f * Time.deltaTime);
                }
                else
                {
                    text.color = textClearColor;
                    step++;
                }
                break;
            case 8:
                // Wraps back to step 0, which rebuilds the version text.
                step = 0;
                break;
        }
    }
}
