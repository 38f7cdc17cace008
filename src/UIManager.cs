/*
 * Drives the local client's in-match interface: the start countdown panel, spectating living
 * teammates after death, teammate colours and markers, ping and connection warnings, the
 * remaining-player count and the end-of-match result, and the weapon, clothing, health and grenade
 * slots. Other components reach it through the static Instance(), which is set in Awake, and push
 * events into it, while ReportKill, ReportBoundsDeath and PostMessage are Photon RPC targets.
 * Spectating state (spectateMates, curSpectateMate) is shared by the Spectate overloads,
 * SpectatePrev/SpectateNext and Update, which rechecks it once per second. Match endings are
 * scheduled through coroutines that wait a few seconds before calling MatchManager.EndMatch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Manages UI Elements during the battle royale
public class UIManager : Photon.PunBehaviour
{
    [SerializeField]
    private CanvasGroup spectateGroup;
    [SerializeField]
    private Text spectateText;
    [SerializeField]
    private GameObject[] spectateButtons;
    [SerializeField]
    private GameObject gameplayUI;
    [SerializeField]
    private GameObject connectionFailureObj;
    [SerializeField]
    private GameObject badPingObj;
    [SerializeField]
    private Text playerCountRemaining;
    [SerializeField]
    private Image xpBarFill;
    [SerializeField]
    private Text nextLevelText;
    [SerializeField]
    private Animator xpBarAnimator;
    [SerializeField]
    private Text killReportProto;
    [SerializeField]
    private GameObject startPanel;
    [SerializeField]
    private Image startProgressBar;
    [SerializeField]
    private RectTransform mapScale;
    [SerializeField]
    private RectTransform clouds;
    [SerializeField]
    private AnimationCurve progressCurve;
    [SerializeField]
    private GameObject onlineLoadingMessage;
    [SerializeField]
    private GameObject offlineLoadingMessage;
    /// <summary>
    /// Shown by ChangeLevelText and reset to 0 in Start.
    /// </summary>
    private int xpLevel;
    [SerializeField]
    private CanvasGroup screenCover;
    private const float killReportDuration = 2f;
    private const float killReportSpacing = 40f;
    private const float killReportSpeed = 10f;
    [SerializeField]
    private WeaponSlot pistolSlot;
    [SerializeField]
    private WeaponSlot smgSlot;
    [SerializeField]
    private WeaponSlot shotgunSlot;
    [SerializeField]
    private WeaponSlot rifleSlot;
    [SerializeField]
    private ClothingSlot headSlot;
    [SerializeField]
    private ClothingSlot faceSlot;
    [SerializeField]
    private ClothingSlot bodySlot;
    [SerializeField]
    private ClothingSlot legSlot;
    [SerializeField]
    private ClothingSlot footSlot;
    [SerializeField]
    private HealthSlot healthSlot;
    [SerializeField]
    private GrenadeSlot grenadeSlot;
    [SerializeField]
    private GameObject pistolHighlight;
    [SerializeField]
    private GameObject smgHighlight;
    [SerializeField]
    private GameObject shotgunHighlight;
    [SerializeField]
    private GameObject rifleHighlight;
    [SerializeField]
    private ClothingSlot backpackSlot;
    [SerializeField]
    private DeathMessageQueue deathMessageQueue;
    [SerializeField]
    private Text healthText;
    [SerializeField]
    private Text grenadeText;
    [SerializeField]
    private MessageQueue messageQueue;
    [SerializeField]
    private Animator miniMapAnimator;
    [SerializeField]
    private CanvasGroup gameplayGroup;
    /// <summary>
    /// Singleton reference assigned in Awake, so Instance() returns null before then.
    /// </summary>
    private static UIManager instance;
    /// <summary>
    /// Player the camera currently follows while spectating; it may die or be destroyed later,
    /// which Update detects.
    /// </summary>
    private NetworkedPlayer curSpectateMate;
    /// <summary>
    /// Teammate list handed to Spectate(List); it stays null until the local player starts
    /// spectating, which keeps Update's checks switched off.
    /// </summary>
    private List<NetworkedPlayer> spectateMates;
    /// <summary>
    /// Time.time after which Update next recounts living teammates, giving a once-per-second check.
    /// </summary>
    private float nextButtonCheck;
    /// <summary>
    /// Colours indexed by teammate position; anywhere this class reads them, an index past the end
    /// falls back to grey.
    /// </summary>
    [SerializeField]
    private Color[] teammateIconColors;
    /// <summary>
    /// Countdown value from the previous UpdateCountdownTimer call, used to detect that the timer
    /// moved down.
    /// </summary>
    private float lastTime;
    private NetworkedPlayer topDogPlayer;
    private PhotonPlayer topDogOwner;
    private int topDogAiPhotonViewId;
    /// <summary>
    /// Looked up lazily by ShakeCamera.
    /// </summary>
    private CameraShake cameraShake;
    /// <summary>
    /// Scratch list rebuilt on each SpectatePrev/SpectateNext call, so cycling follows the order of
    /// spectateMates and skips dead or destroyed mates.
    /// </summary>
    private List<NetworkedPlayer> livingTeammates = new List<NetworkedPlayer>();
    [HideInInspector]
    private Color teammateNameColor = new Color32(204, 255, 255, 255);
    [HideInInspector]
    private Color teammateDeadColor = Color.grey;

    public static UIManager Instance()
    {
        return instance;
    }

    public void HideTeamSpawn(int index)
    {
        SpawnSelector.Instance.HideMarker(index);
    }

    public void ShowTeamSpawn(int index, Vector3 position, string playerName)
    {
        // The index doubles as the colour index; for example, with four colours, index 5 is drawn
        // grey.
        SpawnSelector.Instance.SetMarker(index, position, index < teammateIconColors.Length ? teammateIconColors[index] : Color.grey, playerName);
    }

    /// <summary>
    /// Steps the camera to the previous living teammate, wrapping around. If the current target is
    /// missing or dead, the first pass matches at i = 0, so with 3 living mates it picks (0 - 1 +
    /// 3) % 3 = 2, the last one; otherwise it picks the mate before the current target.
    /// </summary>
    public void SpectatePrev()
    {
        livingTeammates.Clear();

        for (int i = 0; i < spectateMates.Count; i++)
        {
            if (spectateMates[i] != null && spectateMates[i].IsAlive())
                livingTeammates.Add(spectateMates[i]);
        }

        for (int i = 0; i < livingTeammates.Count; i++)
        {
            if (curSpectateMate == null || !curSpectateMate.IsAlive() || livingTeammates[i] == curSpectateMate)
            {
                // Adding Count before the modulo keeps the index non-negative when i is 0.
                Spectate(livingTeammates[((i - 1) + livingTeammates.Count) % livingTeammates.Count]);
                return;
            }
        }
    }

    /// <summary>
    /// Mirror of SpectatePrev that moves forward. If the current target is gone, the match at i = 0
    /// selects index 1 % Count: the second living mate, or the only one when Count is 1. With no
    /// living mates nothing changes.
    /// </summary>
    public void SpectateNext()
    {
        livingTeammates.Clear();

        for (int i = 0; i < spectateMates.Count; i++)
        {
            if (spectateMates[i] != null && spectateMates[i].IsAlive())
                livingTeammates.Add(spectateMates[i]);
        }

        for (int i = 0; i < livingTeammates.Count; i++)
        {
            if (curSpectateMate == null || !curSpectateMate.IsAlive() || livingTeammates[i] == curSpectateMate)
            {
                Spectate(livingTeammates[(i + 1) % livingTeammates.Count]);
                return;
            }
        }
    }

    /// <summary>
    /// Entry point for spectating. It hides the gameplay HUD, keeps the list for later cycling and
    /// for Update, and follows the first living teammate; if none is alive, only the HUD is hidden.
    /// </summary>
    public void Spectate(List<NetworkedPlayer> teammates)
    {
        gameplayGroup.alpha = 0;
        gameplayGroup.gameObject.SetActive(false);

        spectateMates = teammates;

        for (int i = 0; i < teammates.Count; i++)
        {
            if (teammates[i] != null && teammates[i].IsAlive())
            {
                Spectate(teammates[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Points the follow camera and the observer at player and shows the spectate panel; a null
    /// player is ignored.
    /// </summary>
    public void Spectate(NetworkedPlayer player)
    {
        if (player == null)
            return;

        // AI players are told, on every client, that they are being watched.
        if (player is AIPlayer && player.photonView != null)
            player.photonView.RPC("MarkSpectated", PhotonTargets.All);

        curSpectateMate = player;

        FollowPlayer.Instance().SetPlayer(player);
        NetworkedPlayer.SetObserver(player);
        spectateGroup.alpha = 1;
        spectateGroup.gameObject.SetActive(true);

        int aliveMates = 0;

        foreach (NetworkedPlayer p in spectateMates)
        {
            if (p != null && p.IsAlive())
                aliveMates++;
        }

        // The cycling buttons are only hidden here; Update turns them back on when more than one
        // mate is alive.
        if (aliveMates <= 1)
        {
            foreach (GameObject button in spectateButtons)
            {
                button.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Plain data holder pairing a Photon player with an AI photon view id.
    /// </summary>
    public class TopDog
    {
        public PhotonPlayer photonPlayer;
        public int aiPhotonViewId;
    }

    /// <summary>
    /// While spectating, recounts living mates once per second to show or hide the prev/next
    /// buttons, and moves the camera on when the watched mate has died or been destroyed.
    /// </summary>
    void Update()
    {
        if (spectateMates != null && Time.time > nextButtonCheck)
        {
            int aliveMates = 0;

            foreach (NetworkedPlayer p in spectateMates)
            {
                if (p != null && p.IsAlive())
                    aliveMates++;
            }

            if (aliveMates <= 1)
            {
                foreach (GameObject button in spectateButtons)
                {
                    button.SetActive(false);
                }
            }
            else
            {
                foreach (GameObject button in spectateButtons)
                {
                    button.SetActive(true);
                }
            }

            if (curSpectateMate == null || !curSpectateMate.IsAlive())
            {
                if(aliveMates > 0)
                {
                    SpectateNext();
                }
            }

            nextButtonCheck = Time.time + 1;
        }
    }

    /// <summary>
    /// Gives each teammate the same index-based colour in the team list, health bar, spawn marker,
    /// edge marker and minimap; it does nothing in solo games. Null entries still use up their
    /// index, so the teammates after them keep their colours.
    /// </summary>
    public void PopulateTeammateUI(List<NetworkedPlayer> teammates)
    {
        if (MatchManager.Instance().gameType == GameType.SOLO)
            return;

        if (TeammateList.Instance != null)
            TeammateList.Instance.Populate(teammates, teammateIconColors, teammateNameColor, teammateDeadColor);

        for (int i = 0; i < teammates.Count; i++)
        {
            if (teammates[i] != null)
            {
                // The team number shown is one-based: the teammate at index 0 is marked 1.
                teammates[i].GetComponentInChildren<HealthBar>().MarkAsTeamMember(i + 1, i < teammateIconColors.Length ? teammateIconColors[i] : Color.grey);

                // Only the local player's own entry recolours the main spawn marker.
                if (teammates[i] == NetworkedPlayer.myPlayer)
                {
                    SpawnSelector.Instance.SetMainMarkerColor(i < teammateIconColors.Length ? teammateIconColors[i] :  Color.grey, NetworkedPlayer.myPlayer.name);
                }

                EdgeMarkerController.Instance.SetUp(teammates[i], i, i < teammateIconColors.Length ? teammateIconColors[i] : Color.grey);
            }
        }


        MiniMap.Instance().SetTeammates(teammates, teammateIconColors);
    }

    /// <summary>
    /// Plays only the menu switch sound.
    /// </summary>
    public void ShowHideMiniMap()
    {
        SoundManager.PlaySound2D(GameSound.Menu_Switch);
    }

    public void ShowGameplayUI()
    {
        gameplayUI.SetActive(true);
    }

    public void HideGameplayUI()
    {
        gameplayUI.SetActive(false);
    }

    /// <summary>
    /// The failure notice is shown only outside the tutorial, but the match ends after 5 seconds in
    /// both cases.
    /// </summary>
    public void OnConnectionFail()
    {
        if (TutorialManager.Current() == null)
        {
            connectionFailureObj.SetActive(true);
        }

        StartCoroutine(WaitThenQuit(5));
    }

    private IEnumerator WaitThenQuit(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        MatchManager.Instance().EndMatch();
    }

    /// <summary>
    /// The warning appears only once the local player has spawned and ping is above 350; a ping of
    /// 400 before spawning keeps it hidden. Nothing changes when the warning object is missing or a
    /// tutorial is running.
    /// </summary>
    public void ShowHidePingWarning(int ping)
    {
        if (badPingObj == null || TutorialManager.Current() != null)
            return;

        if (NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.hasSpawned && ping > 350)
        {
            badPingObj.SetActive(true);
        }
        else
        {
            badPingObj.SetActive(false);
        }
    }

    /// <summary>
    /// Maps the remaining countdown onto the start panel. With progress p = 1 - time/totalTime, the
    /// bar fills to progressCurve(p), the map scales from 0.5 to 1.1 by that fill, and the clouds
    /// slide up and left by up to 300 units. For example, time 15 of 60 gives p = 0.75 and clouds
    /// at (-225, 225).
    /// </summary>
    public void UpdateCountdownTimer(float time, float totalTime)
    {
        // A falling timer counts as matchmaking activity and is stamped in the static
        // lastMatchmakingChange. This runs before the null checks, so it happens even when the
        // panel visuals are absent.
        if (time < lastTime)
        {
            lastMatchmakingChange = Time.time;
        }

        lastTime = time;

        if (startProgressBar == null)
            return;

        if (mapScale == null)
            return;

        if (clouds == null)
            return;

        // A non-positive total would make the division meaningless, so the panel jumps straight to
        // its finished state.
        if (totalTime <= 0)
        {
            startProgressBar.fillAmount = 1;
            mapScale.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            clouds.anchoredPosition = new Vector2(-550, 550);
            return;
        }

        startProgressBar.fillAmount = progressCurve.Evaluate(1 - time / totalTime);
        float mapScaleFloat = Mathf.Lerp(0.5f, 1.1f, startProgressBar.fillAmount);
        float cloudsmove = Mathf.Lerp(0, 300, 1 - time / totalTime);
        mapScale.localScale = new Vector3(mapScaleFloat, mapScaleFloat, mapScaleFloat);
        clouds.localPosition = -1 * cloudsmove * Vector2.right + cloudsmove * Vector2.up;
    }

    /// <summary>
    /// Closes the start panel, stops the menu music, and puts the bar, map scale and clouds back to
    /// their zero-progress values.
    /// </summary>
    public void HideStartPanel()
    {
        if (startPanel == null)
            return;

        startPanel.gameObject.SetActive(false);
        SoundManager.StopMenuMusic();

        if (startProgressBar != null)
            startProgressBar.fillAmount = 0;

        if (mapScale != null)
            mapScale.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        if (clouds != null)
            clouds.anchoredPosition = new Vector2(0, 0);
    }

    /// <summary>
    /// Time of the last detected matchmaking change, set in Awake and whenever the countdown moves
    /// down.
    /// </summary>
    public static float lastMatchmakingChange = 0;
    private int lastSeconds = -1;
    bool first = true;
    List<int> remainingTeams = new List<int>();

    /// <summary>
    /// Sets the singleton in Awake so that other objects' Start methods can already use Instance(),
    /// and shows the start panel from the outset.
    /// </summary>
    void Awake()
    {
        lastMatchmakingChange = Time.time;
        instance = this;
        startPanel.SetActive(true);
    }

    void Start()
    {
        // The canvas renders through the camera found under the object tagged UICamera.
        Camera camera = GameObject.FindGameObjectWithTag("UICamera").GetComponentInChildren<Camera>();
        Canvas canvas = GetComponentInChildren<Canvas>();
        canvas.worldCamera = camera;

        SoundManager.PlayWindLoop();
        xpLevel = 0;

        // Only one of the two loading messages stays visible, chosen by offline mode.
        if (NetworkManagerTorrinex.IsInOfflineMode())
        {
            onlineLoadingMessage.SetActive(false);
        }
        else
        {
            offlineLoadingMessage.SetActive(false);
        }
    }

    public void ChangeLevelText()
    {
        nextLevelText.text = xpLevel.ToString();
    }

    /// <summary>
    /// Updates the remaining-player label and, once the match has started, checks scores for the
    /// end condition. Before the start the label shows scores.Count; after it, the count is capped
    /// at MatchManager's total, so 12 entries with 10 total shows 10.
    /// </summary>
    public void RefreshPlayerList(List<ScoreboardEntry> scores)
    {
        int totalPlayers = MatchManager.Instance().TotalPlayers();
        int totalTeams = MatchManager.Instance().Totalteams();
        int displayCount = scores.Count;

        if (displayCount > totalPlayers)
        {
            displayCount = totalPlayers;
        }

        if (!MatchManager.Instance().MatchStarted())
        {
            totalPlayers = scores.Count;
            displayCount = scores.Count;
        }

        playerCountRemaining.text = Localizer.String("gr_53", true, "" + displayCount);

        if (MatchManager.Instance().MatchStarted())
        {
            if (MatchManager.Instance().gameType == GameType.SOLO)
            {
                if (MatchManager.Instance().MatchStarted() && displayCount <= 1)
                {
                    // MenuMatchOverMP gets 1 only when the sole remaining entry is the local
                    // PhotonPlayer with a negative aiPhotonViewId; in every other case, including
                    // no entries at all, it gets 2.
                    if (scores.Count == 1 && scores[0].player == PhotonNetwork.player && scores[0].aiPhotonViewId < 0)
                    {
                        MenuMatchOverMP.Instance().Populate(1, totalPlayers);
                    }
                    else
                    {
                        MenuMatchOverMP.Instance().Populate(2, totalPlayers);
                    }

                    // The delayed end is scheduled only while MatchManager reports that the game
                    // has not ended.
                    if (!MatchManager.Instance().GameHasEnded())
                    {
                        StartCoroutine(WaitThenEndGame(3));
                    }
                }
            }
            else
            {
                // Collects the distinct non-negative team ids still on the scoreboard; for
                // example, teams [2, 2, -1] leave {2}, so the match is over.
                List<int> aliveTeams = new List<int>();

                foreach(ScoreboardEntry s in scores)
                {
                    if (s.team >= 0 && !aliveTeams.Contains(s.team))
                        aliveTeams.Add(s.team);
                }

                if (aliveTeams.Count <= 1)
                {
                    // The local team gets 1 only if it is the team left; if every entry has a
                    // negative team, aliveTeams is empty and the result is 2.
                    if (NetworkedPlayer.myTeam >= 0 && aliveTeams.Contains(NetworkedPlayer.myTeam))
                        MenuMatchOverMP.Instance().Populate(1, totalTeams);
                    else
                        MenuMatchOverMP.Instance().Populate(2, totalTeams);

                    if (!MatchManager.Instance().GameHasEnded())
                    {
                        StartCoroutine(WaitThenEndGame(3));
                    }
                }
            }
        }
    }

    private IEnumerator WaitThenEndMatch(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        MatchManager.Instance().EndMatch();
    }

    /// <summary>
    /// Photon RPC target that adds a killer/victim line to the death feed on each receiving client.
    /// </summary>
    [PunRPC]
    public void ReportKill(string killerName, string killeeName)
    {
        deathMessageQueue.Enqueue(killerName, killeeName);
    }

    [PunRPC]
    public void ReportBoundsDeath(string playerName)
    {
        deathMessageQueue.EnqueueBoundsDeath(playerName);
    }

    /// <summary>
    /// Quit button handler with three outcomes. Before the match starts, it leaves at once. In the
    /// tutorial, it quits the tutorial. Otherwise it fades the screen, shows results with the
    /// current remaining and total counts, kills the local player if still alive, and ends the
    /// match after 2 seconds.
    /// </summary>
    public void EndGameButtonClicked()
    {
        if (!MatchManager.Instance().MatchStarted())
        {
            // end the match where you are
            MatchManager.Instance().LeaveEarly();
            return;
        }

        if (TutorialManager.Current() != null)
        {
            TutorialManager.Current().QuitTutorial(false);
            return;
        }

        CoverScreen();

        if (MatchManager.Instance().gameType == GameType.SOLO)
        {
            MenuMatchOverMP.Instance().Populate(MatchManager.Instance().RemainingPlayers(), MatchManager.Instance().TotalPlayers());
        }
        else
        {
            MenuMatchOverMP.Instance().Populate(MatchManager.Instance().RemainingTeams(), MatchManager.Instance().Totalteams());
        }

        if(NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.IsAlive())
        {
            // Die is sent to every client, with an upward vector and a zero float as arguments.
            NetworkedPlayer.myPlayer.photonView.RPC("Die", PhotonTargets.All, new Vector3(0, 1, 0), 0f);
        }

        StartCoroutine(WaitThenEndGame(2));
    }

    /// <summary>
    /// The HUD is hidden immediately; MatchManager.EndMatch runs only after waitTime seconds.
    /// </summary>
    private IEnumerator WaitThenEndGame(float waitTime)
    {
        UIManager.Instance().HideGameplayUI();
        yield return new WaitForSeconds(waitTime);
        MatchManager.Instance().EndMatch();
    }

    /// <summary>
    /// Skipped in AR mode. The CameraShake component is fetched on first use, and the shake is
    /// skipped when there is none.
    /// </summary>
    public void ShakeCamera(float strength, float duration)
    {
        if (GameController.arMode)
            return;

        if (cameraShake == null)
        {
            cameraShake = GetComponent<CameraShake>();
        }

        if (cameraShake != null)
        {
            cameraShake.Shake(strength, duration);
        }
    }

    public void CoverScreen()
    {
        StartCoroutine(coverScreen());
    }

    /// <summary>
    /// Eases the alpha toward 1 by a fraction of 2 × deltaTime per frame, so the fade slows as it
    /// nears full cover; at 60 fps, about 3.3% of the remaining gap closes each frame.
    /// </summary>
    private IEnumerator coverScreen()
    {
        screenCover.gameObject.SetActive(true);
        while (screenCover.alpha != 1)
        {
            screenCover.alpha = Mathf.Lerp(screenCover.alpha, 1, 2 * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
    }

    public void UncoverScreen()
    {
        StartCoroutine(KeepScreenUncovered(1));
    }

    /// <summary>
    /// For duration seconds the cover is deactivated every frame, so any cover switched on during
    /// that window is turned off again at once.
    /// </summary>
    private IEnumerator KeepScreenUncovered(float duration)
    {
        float endTime = Time.time + duration;
        while (Time.time < endTime)
        {
            if (screenCover.gameObject.activeSelf)
            {
                screenCover.gameObject.SetActive(false);
            };

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// UI buttons pass the gun type as an int, which is cast straight to Gun.Type.
    /// </summary>
    public void GunButtonPressed(int gunType)
    {
        if (NetworkedPlayer.myPlayer != null)
        {
            NetworkedPlayer.myPlayer.SwitchToGun((Gun.Type)gunType);
        }
    }

    /// <summary>
    /// Fills the slot that matches the gun type. It reports a mission equip only for a newly picked
    /// gun that is not the default descriptor, and it switches to the gun when equip is set. A type
    /// outside the cases keeps the EQUIP_PISTOL default goal.
    /// </summary>
    public void DidGetWeapon(Gun.GunDescriptor withDescriptor, bool alreadyCarrying, bool equip)
    {
        MissionGoal goal = MissionGoal.EQUIP_PISTOL;
        switch (withDescriptor.type)
        {
            case Gun.Type.PISTOL:
                pistolSlot.Populate(withDescriptor, alreadyCarrying);
                goal = MissionGoal.EQUIP_PISTOL;
                break;
            case Gun.Type.SMG:
                smgSlot.Populate(withDescriptor, alreadyCarrying);
                goal = MissionGoal.EQUIP_SMG;
                break;
            case Gun.Type.SHOTGUN:
                shotgunSlot.Populate(withDescriptor, alreadyCarrying);
                goal = MissionGoal.EQUIP_SHOTGUN;
                break;
            case Gun.Type.RIFLE:
                rifleSlot.Populate(withDescriptor, alreadyCarrying);
                goal = MissionGoal.EQUIP_RIFLE;
                break;
        }

        if(!alreadyCarrying && withDescriptor != Gun.DefaultDescriptor())
        {
            MissionsManager.Instance().EquippedItem(goal, withDescriptor.rarity, withDescriptor.worldCounterpartId);
        }

        if (equip)
        {
            GunButtonPressed((int)withDescriptor.type);
        }
    }

    /// <summary>
    /// Unlike DidGetWeapon, every clothing pickup is reported to MissionsManager; a type outside
    /// the cases keeps the EQUIP_FEET default goal.
    /// </summary>
    public void DidGetClothing(Clothing.ClothingComboDescriptor withDescriptor)
    {
        MissionGoal goal = MissionGoal.EQUIP_FEET;
        switch (withDescriptor.type)
        {
            case Clothing.Type.HEAD_ARMOR:
                headSlot.Populate(withDescriptor);
                goal = MissionGoal.EQUIP_HEAD;
                break;
            case Clothing.Type.MASK:
                faceSlot.Populate(withDescriptor);
                goal = MissionGoal.EQUIP_FACE;
                break;
            case Clothing.Type.BODY_ARMOR:
                bodySlot.Populate(withDescriptor);
                goal = MissionGoal.EQUIP_CHEST;
                break;
            case Clothing.Type.LEG_ARMOR:
                legSlot.Populate(withDescriptor);
                goal = MissionGoal.EQUIP_LEGS;
                break;
            case Clothing.Type.SHOES:
                footSlot.Populate(withDescriptor);
                goal = MissionGoal.EQUIP_FEET;
                break;
            case Clothing.Type.BACKPACK:
                backpackSlot.Populate(withDescriptor);
                goal = MissionGoal.EQUIP_BACKPACK;
                break;
        }

        MissionsManager.Instance().EquippedItem(goal, withDescriptor.rarity, withDescriptor.worldCounterpartId);
    }

    public void DidChangeHealthPickups(int count)
    {
        healthSlot.Populate(count);
    }

    public void DidChangeGrenadePickups(int count)
    {
        grenadeSlot.Populate(count);
    }

    /// <summary>
    /// All four highlights are cleared first, so at most one stays on; a type outside the cases
    /// leaves none lit.
    /// </summary>
    public void HighlightWeapon(Gun.Type ofType)
    {
        pistolHighlight.SetActive(false);
        smgHighlight.SetActive(false);
        shotgunHighlight.SetActive(false);
        rifleHighlight.SetActive(false);

        switch (ofType)
        {
            case Gun.Type.PISTOL:
                pistolHighlight.SetActive(true);
                break;
            case Gun.Type.SMG:
                smgHighlight.SetActive(true);
                break;
            case Gun.Type.SHOTGUN:
                shotgunHighlight.SetActive(true);
                break;
            case Gun.Type.RIFLE:
                rifleHighlight.SetActive(true);
                break;
        }
    }

    public void SetClothingComparison(Clothing.Type ofType, ClothingPickup forPickup)
    {
        switch (ofType)
        {
            case Clothing.Type.HEAD_ARMOR:
                headSlot.SetComparison(forPickup);
                break;
            case Clothing.Type.MASK:
                faceSlot.SetComparison(forPickup);
                break;
            case Clothing.Type.BODY_ARMOR:
                bodySlot.SetComparison(forPickup);
                break;
            case Clothing.Type.LEG_ARMOR:
                legSlot.SetComparison(forPickup);
                break;
            case Clothing.Type.SHOES:
                footSlot.SetComparison(forPickup);
                break;
            case Clothing.Type.BACKPACK:
                backpackSlot.SetComparison(forPickup);
                break;
        }
    }

    public void SetWeaponComparison(Gun.Type ofType, GunPickup forPickup)
    {
        switch (ofType)
        {
            case Gun.Type.PISTOL:
                pistolSlot.SetComparison(forPickup);
                break;
            case Gun.Type.SMG:
                smgSlot.SetComparison(forPickup);
                break;
            case Gun.Type.SHOTGUN:
                shotgunSlot.SetComparison(forPickup);
                break;
            case Gun.Type.RIFLE:
                rifleSlot.SetComparison(forPickup);
                break;
        }
    }
    
    public void SetHealthPickupComparison(HealthPickup forPickup)
    {
        healthSlot.SetComparison(forPickup); 
    }

    public void SetGrenadePickupComparison(GrenadePickup forPickup)
    {
        grenadeSlot.SetComparison(forPickup);
    }

    /// <summary>
    /// Shown as amount/capacity, for example 2/5.
    /// </summary>
    public void UpdateHealthPacks(int amount, int capacity)
    {
        healthText.text = string.Format("{0}/{1}", amount, capacity);
    }

    public void UpdateGrenades(int amount, int capacity)
    {
        grenadeText.text = string.Format("{0}/{1}", amount, capacity);
    }

    /// <summary>
    /// Only the SMG, shotgun and rifle slots track ammo here; pistol and other types are ignored.
    /// </summary>
    public void UpdateAmmo(Gun.Type type, int ammo, int capacity, int bonusCapacity)
    {
        switch (type)
        {
            case Gun.Type.SMG:
                smgSlot.UpdateAmmo(ammo, capacity, bonusCapacity);
                break;
            case Gun.Type.SHOTGUN:
                shotgunSlot.UpdateAmmo(ammo, capacity, bonusCapacity);
                break;
            case Gun.Type.RIFLE:
                rifleSlot.UpdateAmmo(ammo, capacity, bonusCapacity);
                break;
        }
    }

    /// <summary>
    /// Plays the type-specific pickup sound and notifies the slot; pistol and other types do
    /// nothing.
    /// </summary>
    public void DidGetAmmo(Gun.Type ammoType)
    {
        switch (ammoType)
        {
            case Gun.Type.SMG:
                SoundManager.PlaySound2D(GameSound.Gameplay_Pickup_SMG);
                smgSlot.GotAmmo();
                break;
            case Gun.Type.SHOTGUN:
                SoundManager.PlaySound2D(GameSound.Gameplay_Pickup_SHOTGUN);
                shotgunSlot.GotAmmo();
                break;
            case Gun.Type.RIFLE:
                SoundManager.PlaySound2D(GameSound.Gameplay_Pickup_RIFLE);
                rifleSlot.GotAmmo();
                break;
        }
    }

    public void DidDenyAmmo(Gun.Type ammoType)
    {
        switch (ammoType)
        {
            case Gun.Type.SMG:
                smgSlot.DeniedAmmo();
                break;
            case Gun.Type.SHOTGUN:
                shotgunSlot.DeniedAmmo();
                break;
            case Gun.Type.RIFLE:
                rifleSlot.DeniedAmmo();
                break;
        }
    }

    public void DidDryFire(Gun.Type ammoType)
    {
        switch (ammoType)
        {
            case Gun.Type.SMG:
                smgSlot.DryFired();
                break;
            case Gun.Type.SHOTGUN:
                shotgunSlot.DryFired();
                break;
            case Gun.Type.RIFLE:
                rifleSlot.DryFired();
                break;
        }
    }

    /// <summary>
    /// Does nothing when no animator is assigned.
    /// </summary>
    public void ShowMiniMap()
    {
        if (miniMapAnimator != null)
        {
            miniMapAnimator.SetTrigger("Press");
        }
    }

    /// <summary>
    /// Photon RPC target: messageId is resolved through Localizer with replacementText, then queued
    /// for messageDuration seconds.
    /// </summary>
    [PunRPC]
    protected void PostMessage(string messageId, string replacementText, float messageDuration)
    {
        messageQueue.Enqueue(Localizer.String(messageId, false, replacementText), messageDuration);
    }
}
