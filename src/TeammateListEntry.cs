/*
 * Drives one teammate row. Populate stores the player, resets the row to the alive look and shows
 * it. Update then switches the row to the dead look once, when the player is null or dead before
 * the match has ended, and toggles a spectating marker every frame. Hide and Show toggle only the
 * icon's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a single row on the teammates list when queueing.
/// </summary>
public class TeammateListEntry : MonoBehaviour
{

    [SerializeField]
    private Image icon;

    [SerializeField]
    private Text playerName;

    [SerializeField]
    private GameObject spectatingIcon;

    [SerializeField]
    private GameObject skullIcon;

    [SerializeField]
    private GameObject number;

    /// <summary>
    /// Set by Populate and read by Update every frame; a null reference counts as a dead teammate.
    /// </summary>
    private NetworkedPlayer teammate;
    private Color deadColor;
    /// <summary>
    /// Latches the dead look so it is applied only once; only Populate clears it again.
    /// </summary>
    private bool dead;

    /// <summary>
    /// Fills the row with the relevant information and shows it.
    /// </summary>
    /// <param name="teammate">Teammate.</param>
    /// <param name="iconColor">Icon color.</param>
    /// <param name="playerNameColor">Player name color.</param>
    public void Populate(NetworkedPlayer teammate, Color iconColor, Color playerNameColor, Color deadColor)
    {
        this.teammate = teammate;
        dead = false;
        number.SetActive(true);
        skullIcon.SetActive(false);
        icon.color = iconColor;
        playerName.color = playerNameColor;
        playerName.text = teammate.name;

        this.deadColor = deadColor;

        Show();
    }

    // If the teammate dies, indicate it
    private void Update()
    {
        // The check is skipped after the match has ended, so a teammate who dies then keeps the
        // alive look.
        if (!dead && !MatchManager.Instance().GameHasEnded() && (teammate == null || teammate.isDead))
        {
            number.SetActive(false);
            skullIcon.SetActive(true);
            icon.color = Color.grey;
            playerName.color = deadColor;
            dead = true;
        }

        // The marker shows only for a living teammate who is the observed player and not the local
        // player; the activeSelf checks avoid calling SetActive every frame.
        if (teammate != null && teammate != NetworkedPlayer.myPlayer && teammate == NetworkedPlayer.observerPlayer && teammate.IsAlive())
        {
            if (!spectatingIcon.activeSelf)
            {
                spectatingIcon.SetActive(true);
            }
        }
        else
        {
            if (spectatingIcon.activeSelf)
            {
                spectatingIcon.SetActive(false);
            }
        }
    }

    public void Hide()
    {
        icon.gameObject.SetActive(false);
    }

    private void Show()
    {
        icon.gameObject.SetActive(true);
    }

}
