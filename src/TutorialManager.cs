/*
 * Runs a scripted tutorial match as numbered steps held in tutorialStep, which only
 * AdvanceTutorial moves forward, one step at a time. Gameplay hooks (movement, shooting, pickups,
 * AI departures, match end) and timed fallbacks call AdvanceTutorial with the step they expect, so
 * a stale or duplicate call does nothing. Each step toggles prompt objects, hides or shows the
 * gameplay UI and freezes or unfreezes input. Some steps also spawn pickups or AI opponents around
 * the player. After the last step, QuitTutorial leaves the Photon room and either returns to the
 * start menu or joins a random game.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TutorialManager : MatchManager
{
	/// <summary>
	/// Prompts 1 to 6 are shown at steps 1, 3, 5, 7, 9 and 12 and hidden when the next step begins,
	/// except prompt5, which stays up through steps 9 and 10 while prompt5_a is swapped for
	/// prompt5_b at step 10.
	/// </summary>
	[SerializeField]
	private GameObject prompt1;
	
	[SerializeField]
	private GameObject prompt2;
	
	[SerializeField]
	private GameObject prompt3;
	
	[SerializeField]
	private GameObject prompt4;
	
	[SerializeField]
	private GameObject prompt5;

    [SerializeField]
    private GameObject prompt5_a;

    [SerializeField]
    private GameObject prompt5_b;

	[SerializeField]
	private GameObject prompt6;

	/// <summary>
	/// Its Tutorial bool is true only during step 6, the SMG pickup stage.
	/// </summary>
	[SerializeField]
	private Animator smgAnimator;

	[SerializeField]
	private GameObject playerCounter;

	/// <summary>
	/// StartMatch uses this as the local player's spawn point.
	/// </summary>
	[SerializeField]
	public Transform startPosition;

	[SerializeField]
	public Transform zoneStartPosition;

    [SerializeField]
    private Transform lootOrigin;

    [SerializeField]
    private Transform lootForward;

    [SerializeField]
    private Transform lootRight;

	/// <summary>
	/// Step 12 shows firstTutObj to a player finishing the tutorial for the first time and
	/// otherTutObj otherwise.
	/// </summary>
	[SerializeField]
	private GameObject firstTutObj;

	[SerializeField]
	private GameObject otherTutObj;

	
	private static TutorialManager tutorialManager;
	
	public static TutorialManager Current()
	{
		return tutorialManager;
	}
	
	/// <summary>
	/// Starts at 0, and each call AdvanceTutorial accepts raises it by one.
	/// </summary>
	private int tutorialStep = 0;
	
	/// <summary>
	/// Each of these counters grows only during its own step (2, 8 and 4 respectively) and none is
	/// reset.
	/// </summary>
	private float totalMoveDist = 0;
	
	private int totalPickups = 0;
	
	private float totalShootTime = 0;

    /// <summary>
    /// Guards the match-end sound at step 12 so it plays at most once.
    /// </summary>
    private bool playedEndSound = false;

	#region MonoBehaviour Callbacks
    
    /// <summary>
    /// Losing the Photon connection at any step goes back to the start menu, never into a game.
    /// </summary>
    public void OnDisconnectedFromPhoton()
    {
		QuitTutorial(false);
    }

	protected virtual void Awake()
	{
		base.Awake ();
		
		tutorialManager = this;
		
		// Fallback: if nothing has moved past step 0 within 6 seconds, the first prompt is shown.
		StartCoroutine(WaitThenDo(6f, () => {
			if (tutorialStep == 0)
				AdvanceTutorial(0);
		}));
		
		// Input stays frozen until step 2 unfreezes it.
		InputManager2.Freeze();
	}
	
	protected override void Start()
	{
		base.Start();
		
		GameController.difficulty = Difficulty.EASY;
	}
	
	/// <summary>
	/// Left empty so the base per-frame match logic does not run during the tutorial.
	/// </summary>
	protected override void Update()
	{
	}
	
	/// <summary>
	/// Runs the action after waitTime seconds. Callers recheck tutorialStep inside the action,
	/// because the step may have moved on in the meantime.
	/// </summary>
	private IEnumerator WaitThenDo(float waitTime, System.Action action)
	{
		yield return new WaitForSeconds(waitTime);
		if (action != null)
			action();
	}
	#endregion
	
	/// <summary>
	/// Distance is summed only during step 2, and a total over 20 units moves on; for example, four
	/// calls of 6 units reach 24.
	/// </summary>
	public void PlayerMoved(float dist)
	{
		if (tutorialStep == 2)
		{
			totalMoveDist += dist;
			
			if (totalMoveDist > 20f)
				AdvanceTutorial(2);
		}
	}
	
	/// <summary>
	/// Shooting time is summed only at step 4, and a total over 2 seconds moves on; at 1/60 s per
	/// call that takes about 121 calls.
	/// </summary>
	public void PlayerShot(float deltaTime)
	{
		if (tutorialStep == 4)
		{
			totalShootTime += deltaTime;
			
			if (totalShootTime > 2f)
				AdvanceTutorial(4);
		}
	}
	
	/// <summary>
	/// Advances 1.5 s after the pickup and rechecks the step then, since the 15 s fallback may have
	/// moved on first.
	/// </summary>
	public void PlayerPickedUpSMG()
	{
		if (tutorialStep == 6)
			StartCoroutine(WaitThenDo(1.5f, () => {
			if (tutorialStep == 6)
				AdvanceTutorial(6);
			}));
	}

	/// <summary>
	/// Needs two pickups at step 8. Each pickup from the second on starts a 1.5 s timer, and the
	/// step check makes any extra timers do nothing.
	/// </summary>
	public void PlayerPickedUpArmor()
	{
		if (tutorialStep == 8)
		{
			totalPickups++;
			if (totalPickups >= 2)
				StartCoroutine(WaitThenDo(1.5f, () => {
				if (tutorialStep == 8)
					AdvanceTutorial(8);
				}));
		}
	}
	
	/// <summary>
	/// True from step 11 on, once the AI opponents have been spawned.
	/// </summary>
	public bool ShouldDoPlayZone()
	{
		return tutorialStep >= 11;
	}
	
	/// <summary>
	/// Ignores any call whose step is not the current one, so each step is entered once even when
	/// an event and its fallback timer both fire. The number after the increment selects what to
	/// set up. No method here advances from steps 1, 3, 5, 7, 9, 10 or 12, so those steps wait for
	/// a caller passing that number.
	/// </summary>
	public void AdvanceTutorial(int step)
	{
		if (tutorialStep != step)
			return;
		
        float radOffset = 0;

		tutorialStep++;

		switch (tutorialStep)
		{
		case 1:
			
			UIManager.Instance().HideGameplayUI();
			prompt1.SetActive(true);
			break;
		case 2:
			
			prompt1.SetActive(false);
            SoundManager.PlaySound2D(GameSound.Menu_Forward);
			
			InputManager2.Unfreeze();
			UIManager.Instance().ShowGameplayUI();
			// If the player has not moved far enough within 15 s, the tutorial moves on anyway.
			// Steps 4, 6 and 8 use the same fallback.
			StartCoroutine(WaitThenDo(15f, () => {
				if (tutorialStep == 2)
					AdvanceTutorial(2);
			}));
			break;
		case 3:
			prompt2.SetActive(true);
            UIManager.Instance().HideGameplayUI();
            SoundManager.PlaySound2D(GameSound.Menu_Switch);
            InputManager2.Freeze();
			break;
		case 4:
			prompt2.SetActive(false);
			SoundManager.PlaySound2D(GameSound.Menu_Forward);
			
			InputManager2.Unfreeze();
			UIManager.Instance().ShowGameplayUI();
			StartCoroutine(WaitThenDo(15f, () => {
				if (tutorialStep == 4)
					AdvanceTutorial(4);
			}));
			break;
		case 5:
			
			prompt3.SetActive(true);
			SoundManager.PlaySound2D(GameSound.Menu_Switch);
			InputManager2.Freeze();
			UIManager.Instance().HideGameplayUI();

            // Five SMGs are placed 72° apart around the player (5 × 72 = 360), with a shared
            // random offset and ±15° jitter, 2 to 5 units out and snapped to the nearest NavMesh
            // point. For example, radOffset 30 puts the third one at 144 + 30 = 174° ± 15.
            radOffset = UnityEngine.Random.Range(-90f, 90f);
            for (int i = 0; i < 5; i++)
			{
				UnityEngine.AI.NavMeshHit hit;

                if (UnityEngine.AI.NavMesh.SamplePosition(NetworkedPlayer.myPlayer.transform.position + (Quaternion.Euler(0f, 72f * i + radOffset + UnityEngine.Random.Range(-15f, 15f), 0f) * Vector3.forward) * UnityEngine.Random.Range(2f, 5f),
					out hit,
					float.PositiveInfinity,
					-1))
				{
					GunPickup smP = GunPickup.CreateSMG();
					// About half the guns are flipped 180° about the forward axis, then every gun
					// gets a random yaw.
					smP.Drop(hit.position + Vector3.up * 1f, (UnityEngine.Random.Range(0, 2) == 0 ? (Quaternion.Euler(Vector3.forward * 180)) : Quaternion.identity) * Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)), false);
				}
			}
			
			break;
		case 6:
			prompt3.SetActive(false);
			SoundManager.PlaySound2D(GameSound.Menu_Forward);
			
			InputManager2.Unfreeze();
			UIManager.Instance().ShowGameplayUI();
			smgAnimator.SetBool("Tutorial", true);
			StartCoroutine(WaitThenDo(15f, () => {
				if (tutorialStep == 6)
					AdvanceTutorial(6);
			}));
			break;
		case 7:

			// Guns still visible are deregistered from the local player and disabled before the
			// clothing appears.
			foreach (GunPickup gP in FindObjectsOfType<GunPickup>())
			{
				if (!gP.IsHidden())
				{
					gP.DeregisterWithPlayer(NetworkedPlayer.myPlayer);
					gP.gameObject.SetActive(false);
				}
			}
			
			// Seven clothing pickups are placed 51° apart (7 × 51 = 357), using the same scheme
			// with ±10° jitter.
			radOffset = UnityEngine.Random.Range(-90f, 90f);
			for (int i = 0; i < 7; i++)
			{
				UnityEngine.AI.NavMeshHit hit;
				if (UnityEngine.AI.NavMesh.SamplePosition(NetworkedPlayer.myPlayer.transform.position + (Quaternion.Euler(0f, 51f * i + radOffset + UnityEngine.Random.Range(-10f, 10f), 0f) * Vector3.forward) * UnityEngine.Random.Range(2f, 5f),
				                                  out hit,
				                                  float.PositiveInfinity,
				                                  -1))
				{
					ClothingPickup acP = ClothingPickup.CreateRandom(Rarity.COUNT);

					acP.Drop (hit.position + Vector3.up * 1f, Quaternion.Euler(0f, UnityEngine.Random.Range (0f, 360f), 0f), false);
				}
			}

			prompt4.SetActive(true);
			SoundManager.PlaySound2D(GameSound.Menu_Switch);
			InputManager2.Freeze();
			smgAnimator.SetBool("Tutorial", false);
			UIManager.Instance().HideGameplayUI();
			
			break;
		case 8:
			prompt4.SetActive(false);
			SoundManager.PlaySound2D(GameSound.Menu_Forward);
			
			InputManager2.Unfreeze();
			UIManager.Instance().ShowGameplayUI();
			
			StartCoroutine(WaitThenDo(15f, () => {
				if (tutorialStep == 8)
					AdvanceTutorial(8);
			}));
			
			break;
		case 9:

            // Clears every visible pickup of any kind before the loot stage.
            foreach (WorldPickup wp in FindObjectsOfType<WorldPickup>())
			{
				if (!wp.IsHidden())
				{
					wp.DeregisterWithPlayer(NetworkedPlayer.myPlayer);
					wp.gameObject.SetActive (false);
				}
			}

            prompt5.SetActive(true);
            prompt5_a.SetActive(true);
			SoundManager.PlaySound2D(GameSound.Menu_Switch);
			UIManager.Instance().HideGameplayUI();
			InputManager2.Freeze();
            
            break;
        case 10:

            prompt5_a.SetActive(false);
            prompt5_b.SetActive(true);
            SoundManager.PlaySound2D(GameSound.Menu_Switch);
            // Scatters loot over the whole arena in a coroutine while prompt5_b is shown.
            StartCoroutine(DropTutorialLoot());
            
            break;
		case 11:
			
			playerCounter.SetActive(true);
			
			// Each AI respawns 0.1 to 0.2 of the arena's normalized size away from the player on
			// each axis, with a random sign, then snapped to a walkable point. For example, a
			// player at (0.5, 0.5) can give (0.35, 0.62).
			Vector2 pPos = Arena.Current().WorldPositionToNormalizedPosition(NetworkedPlayer.myPlayer.transform.position);
			
			Vector2 walkablePosition;
			foreach (AIPlayer ai in FindObjectsOfType<AIPlayer>())
			{
				if (ai != null && ai.photonView != null)
				{
					ai.SetSpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(pPos + new Vector2(UnityEngine.Random.Range(0.1f, 0.2f) * (UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1),
					                                                                                  UnityEngine.Random.Range(0.1f, 0.2f) * (UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1)),
																						 out walkablePosition, true));
					
					// The condition is always true inside this loop, so DoSpawn is sent to the
					// master client.
					ai.photonView.RPC("DoSpawn", ai is AIPlayer ? PhotonNetwork.masterClient : ai.photonView.owner);
				}
			}
			
			prompt5.SetActive(false);
			SoundManager.PlaySound2D(GameSound.Menu_Forward);
			UIManager.Instance().ShowGameplayUI();
			InputManager2.Unfreeze();
			
			// The opponent round lasts at most 180 s; EndMatch and OnAILeft can end it sooner.
			StartCoroutine(WaitThenDo(180f, () => {
				if (tutorialStep == 11)
					AdvanceTutorial(11);
			}));
			
			break;
		case 12:

			// Every AI is killed on all clients before the final prompt.
			foreach (AIPlayer ai in FindObjectsOfType<AIPlayer>())
			{
				ai.photonView.RPC("Die", PhotonTargets.All, Vector3.zero, 0f);
			}
			
			prompt6.SetActive(true);

			if (GameController.HasDoneTutorial())
			{
				firstTutObj.SetActive(false);
				otherTutObj.SetActive(true);
			}
			else
			{
				firstTutObj.SetActive(true);
				otherTutObj.SetActive(false);
			}

            if (!playedEndSound)
            {
                SoundManager.PlaySound2D(GameSound.Gameplay_MatchEnd, 0.5f);
                playedEndSound = true;
            }
			
			UIManager.Instance().HideGameplayUI();
			InputManager2.Freeze();
			break;
		case 13:

            UIManager.Instance().ShowGameplayUI();
			prompt6.SetActive(false);
			// Read before SetDoneTutorial, so a first-time finish goes straight into a random game
			// and a repeat returns to the start menu.
			bool hadDone = GameController.HasDoneTutorial();
			GameController.SetDoneTutorial();
			MissionsManager.Instance().ProgressMissions(MissionGoal.PLAY_TUTORIAL, 1);
			
			QuitTutorial(!hadDone);
			
			break;
		}
	}
	
	/// <summary>
	/// Left empty, like OnApplicationFocus below, so pausing or losing focus runs none of the base
	/// handling during the tutorial.
	/// </summary>
	protected override void OnApplicationPause(bool pause)
	{
		
	}
	
	protected override void OnApplicationFocus(bool focus)
	{
		
	}
	
	/// <summary>
	/// A match end counts only at step 11, where it moves on to the final prompt.
	/// </summary>
	public override void EndMatch()
	{
		AdvanceTutorial(11);
	}
	
	/// <summary>
	/// Leaves the room and purges pooled objects and all networked players first. If goPlay is
	/// false, it loads the Empty scene and reopens the start menu; if true, it waits for the lobby
	/// and matchmakes.
	/// </summary>
	public void QuitTutorial(bool goPlay)
	{
		PhotonNetwork.LeaveRoom();
		
		ObjectPoolManager.Instance.Purge();
		
		CleanUp();
		
		foreach (NetworkedPlayer np in FindObjectsOfType<NetworkedPlayer>())
		{
			Destroy(np.gameObject);
		}
		
		if (!goPlay)
		{
			Application.LoadLevel("Empty");
			StartCoroutine(WaitThenOpenStartMenu());
		}
		else
		{
            SoundManager.PlaySound2D(GameSound.Menu_TitleSound);
			StartCoroutine(WaitThenJoinRandomGame());
		}
	}
	
	private IEnumerator WaitThenJoinRandomGame()
	{
		// Polls once per frame for up to 5 seconds for a lobby connection. On timeout it tears
		// down the game camera, loads the Empty scene and opens the start menu instead.
		float timeout = Time.time + 5f;
		while (!PhotonNetwork.insideLobby && Time.time < timeout)
			yield return new WaitForEndOfFrame();
		
		if (PhotonNetwork.insideLobby)
		{
            NetworkManagerTorrinex.Instance().JoinRandomGame(false, MatchmakingMode.FillRoom);
		}
		else
		{
			Camera cam = GameCamera.Instance();
			if (cam != null)
				cam.GetComponent<GameCamera>().TearDown();

			Application.LoadLevel("Empty");

			MenusManager.Instance().OpenMenu(MenuType.START);
		}
	}
	
	private IEnumerator WaitThenOpenStartMenu()
	{
		// Opens the start menu one end-of-frame after the caller requested the Empty scene, not in
		// the same call.
		yield return new WaitForEndOfFrame();
		
		MenusManager.Instance().OpenMenu(MenuType.START);
	}

	public override void OnAILeft(AIPlayer aiPlayer)
	{
		base.OnAILeft(aiPlayer);

		// When the last AI leaves during step 11, the tutorial moves on after 1 s. The step check
		// in AdvanceTutorial drops this if the 180 s timer or a match end got there first.
		if (tutorialStep == 11 && FindObjectsOfType<AIPlayer>().Length == 0)
		{
			StartCoroutine(WaitThenDo(1f, () => {
				AdvanceTutorial(11);
			}));
		}
	}

	/// <summary>
	/// Shows a 3.5 s countdown and spawns four AIs. It then spawns each human player through an RPC
	/// to its owner and counts humans plus AIs into totalPlayers.
	/// </summary>
	protected override IEnumerator StartMatch(float waitTime, float totalTime)
	{
        NetworkedPlayer.SetMySpawnPosition(startPosition.position);

		float endWait = Time.time + 3.5f;
		
		while (Time.time < endWait)
		{
			UIManager.Instance().UpdateCountdownTimer(endWait - Time.time, waitTime);
			yield return new WaitForEndOfFrame();
		}

		CreateAIs(4, false);

		foreach (NetworkedPlayer nP in FindObjectsOfType<NetworkedPlayer>())
		{
			if (nP != null && !(nP is AIPlayer) &&
			    nP.photonView != null)
				nP.photonView.RPC("DoSpawn", nP is AIPlayer ? PhotonNetwork.masterClient : nP.photonView.owner);
		}

		totalPlayers = PhotonNetwork.room.PlayerCount + FindObjectsOfType<AIPlayer>().Length;

        matchStarted = true;

        yield break;
	}

    /// <summary>
    /// Drops 50 random items at random walkable points across the arena. It pauses 0.05 s at i = 1,
    /// 11, 21, 31 and 41, spreading the spawning over several waits.
    /// </summary>
    private IEnumerator DropTutorialLoot()
    {
        int numExtraDrops = 50;
        // The ammo count per weapon is picked once, so every weapon in this batch gets the same
        // number of ammo pickups.
        int numAmmos = Util.WeightedChoice(new float[] {
            1f,
            4f,
            1f
        }, new int[] {
            0,
            1,
            2
        });

        for (int i = 0; i < numExtraDrops; i++)
        {
            if (i % 10 == 1)
                yield return new WaitForSeconds(0.05f);

            // Rarity and loot type are chosen for each item from the server-side extra drop rates.
            Rarity rarity = Util.WeightedChoice(new float[] {
                    ServerSideSettings.CurrentSettings().extra_commonDropRate,
                    ServerSideSettings.CurrentSettings().extra_uncommonDropRate,
                    ServerSideSettings.CurrentSettings().extra_rareDropRate
                }, new Rarity[] {
                    Rarity.COMMON,
                    Rarity.UNCOMMON,
                    Rarity.RARE
                });

            Vector2 walkablePosition;
            switch (Util.WeightedChoice(new float[] {
                    ServerSideSettings.CurrentSettings().extra_weaponDropRate,
                    ServerSideSettings.CurrentSettings().extra_clothingDropRate,
                    ServerSideSettings.CurrentSettings().extra_consumableDropRate
                }, new LootArea.LootType[] {
                    LootArea.LootType.WEAPONS,
                    LootArea.LootType.CLOTHING,
                    LootArea.LootType.CONSUMABLES
                }))
            {
            case LootArea.LootType.WEAPONS:
                GunPickup gP = GunPickup.CreateRandom(rarity);

                gP.Drop(Arena.Current().NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)), out walkablePosition) + Vector3.up * 0.5f, (UnityEngine.Random.Range(0, 2) == 0 ? (Quaternion.Euler(Vector3.forward * 180)) : Quaternion.identity) * Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)), false);
                
                // Ammo is added only for guns with a valid type, each piece placed 0.7 to 1.5
                // units from the gun in a random direction.
                if (gP.GetGunType() != Gun.Type.INVALID)
                {
                    for (int j = 0; j < numAmmos; j++)
                    {
                        Vector3 ammoPos = gP.transform.position +
                            (Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward) * UnityEngine.Random.Range(0.7f, 1.5f);

                        AmmoPickup aP = AmmoPickup.Create(gP.GetGunType());

                        UnityEngine.AI.NavMeshHit hit;
                        // NavMesh.Raycast returns true when a NavMesh edge blocks the line from
                        // the gun to that spot, so that ammo is not dropped.
                        if (UnityEngine.AI.NavMesh.Raycast(gP.transform.position, ammoPos, out hit, -1))
                            continue; // didn't drop

                        aP.Drop(ammoPos + Vector3.up * 0.25f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)), false);
                    }
                }

                break;

            case LootArea.LootType.CLOTHING:
                ClothingPickup cP = ClothingPickup.CreateRandom(rarity);

                cP.Drop(Arena.Current().NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)), out walkablePosition) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)), false);

                break;

            case LootArea.LootType.CONSUMABLES:
                // A consumable is ammo, health or a grenade. Ammo picks its gun type from the
                // server's SMG, shotgun and rifle rates.
                switch (Util.WeightedChoice(new float[] {
                        ServerSideSettings.CurrentSettings().ammoDropRate,
                        ServerSideSettings.CurrentSettings().healthDropRate,
                        ServerSideSettings.CurrentSettings().grenadeDropRate
                    }, new int[] {
                        0,
                        1,
                        2
                    }))
                {
                case 0:
                    Gun.Type type = Util.WeightedChoice(new float[] {
                            ServerSideSettings.CurrentSettings().smgDropRate,
                            ServerSideSettings.CurrentSettings().shotgunDropRate,
                            ServerSideSettings.CurrentSettings().rifleDropRate
                        }, new Gun.Type[] {
                            Gun.Type.SMG,
                            Gun.Type.SHOTGUN,
                            Gun.Type.RIFLE
                        });

                    AmmoPickup aP = AmmoPickup.Create(type);
                    aP.Drop(Arena.Current().NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)), out walkablePosition) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)), false);

                    break;

                case 1:
                    HealthPickup hP = HealthPickup.Create();
                    hP.Drop(Arena.Current().NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)), out walkablePosition) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)), false);

                    break;

                case 2:
                    GrenadePickup grenadePickup = GrenadePickup.Create();
                    grenadePickup.Drop(Arena.Current().NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)), out walkablePosition) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)), false);

                    break;
                }

                break;
            }
        }
    }
}
