/*
 * Shows the player's statistics window through a scene-wide static instance. Awake stores the
 * instance for Instance() to return. Open activates the window and the best-scores panel, then
 * copies each counter from GameController.playerStats into its Text label as a string. Values are
 * read only when Open runs, so labels keep their old numbers if the stats change while the window
 * is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsWindow : MonoBehaviour
{
    [SerializeField]
    private GameObject window;

    [SerializeField]
    private Text firsts;
    [SerializeField]
    private Text seconds;
    [SerializeField]
    private Text thirds;

    [SerializeField]
    private Text easyWins;
    [SerializeField]
    private Text medWins;
    [SerializeField]
    private Text hardWins;
    [SerializeField]
    private Text proWins;

    [SerializeField]
    private Text totalKills_On;
    [SerializeField]
    private Text totalMatches_On;

    [SerializeField]
    private Text totalKills_Off;
    [SerializeField]
    private Text totalMatches_Off;

    [SerializeField]
    private GameObject bestScoresUI;

    /// <summary>
    /// Overwritten by every Awake, so with several instances the last one to wake is returned; it
    /// is null until one has awoken.
    /// </summary>
    public static StatsWindow statsWindow;

    private void Awake()
    {
        statsWindow = this;
    }

    public static StatsWindow Instance()
    {
        return statsWindow;
    }

    public void Open()
    {
        window.SetActive(true);
        bestScoresUI.SetActive(true);

        // Online placement counts first, then offline wins per difficulty, then kill and match
        // totals split into online and offline.
        firsts.text = GameController.playerStats.onlineFirstPlaces.ToString();
        seconds.text = GameController.playerStats.onlineSecondPlaces.ToString();
        thirds.text = GameController.playerStats.onlineThirdPlaces.ToString();

        easyWins.text = GameController.playerStats.offlineEasyWins.ToString();
        medWins.text = GameController.playerStats.offlineMediumWins.ToString();
        hardWins.text = GameController.playerStats.offlineHardWins.ToString();
        proWins.text = GameController.playerStats.offlineProWins.ToString();

        totalKills_On.text = GameController.playerStats.onlineKills.ToString();
        totalMatches_On.text = GameController.playerStats.onlineMatches.ToString();

        totalKills_Off.text = GameController.playerStats.offlineKills.ToString();
        totalMatches_Off.text = GameController.playerStats.offlineMatches.ToString();
    }
}
