/*
 * Drives a computer-controlled player in a networked Photon match, spawned and simulated by the
 * master client and mirrored on every other client. Create builds the scene object, sends its
 * random look to everyone and registers it on the scoreboard; Start and Awake then set difficulty
 * tuning and the off-screen violence timer. Each frame the owning client walks a NavMeshAgent path
 * by hand in AIMovement, aims at the AIController's target with a noise-smoothed point, and starts
 * or stops the fire effect by RPC, while other clients only run SyncedMovement. Authority moves
 * with the master client in OnMasterClientSwitched, and a cleanup coroutine kills bots that never
 * spawn once the match starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class AIPlayer : NetworkedPlayer
{
    /// <summary>
    /// Seconds of continuous fire intent needed before the fire effect starts; Start overwrites it
    /// per difficulty, and EasyPauseCycle also uses it to space pauses.
    /// </summary>
    float fireDelay = 2f;
    [SerializeField]
    LineRenderer destLR;
    [SerializeField]
    AIController aiController;
    [SerializeField]
    LayerMask playerMask;

    int regularNavMask;
    int pickupsNavMask;
    [NonSerialized, HideInInspector]
    public NavMeshAgent navAgent;
    [SerializeField]
    float maxAimOffset = 30f;
    [SerializeField]
    float aimOffsetChangeSpeed = 1f;
    [SerializeField]
    float behaviour = 0.5f;

    public string fakeName = string.Empty;

    [SerializeField]
    bool violentOffScreen;
    float violentOffScreenStart;
    float fullViolenceTime;
    float violentOffScreenThreshold = 0.5f;
    public bool nearRealPeople;
    /// <summary>
    /// Squared distance, so the check in CheckForRealPeople skips a square root; a real person
    /// counts as near within 20 units.
    /// </summary>
    float realPeopleSqrDist = 20 * 20;
    public bool spectated;
    /// <summary>
    /// Time the bot began wanting to fire, or -1 when it has no fire intent; the -1 value is
    /// checked as a sentinel in AIMovement.
    /// </summary>
    float fireIntentStart = -1f;
    const string prefabPath = "Prefabs/AIPlayer";

    /// <summary>
    /// Only the master client creates bots, and non-master callers get null. The object is a scene
    /// object, so its owner is the room rather than one player, and the creating client gets fire
    /// authority plus an enabled NavMeshAgent with updatePosition and updateRotation off, so
    /// AIMovement moves the transform itself from the agent's nextPosition.
    /// </summary>
    static public NetworkedPlayer Create(bool start = false)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return null;
        }

        // Starts at the world origin and snaps to the nearest nav mesh point, with unlimited
        // search range, so the instantiated object begins on walkable ground.
        Vector3 spawnPosition = Vector3.zero;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(spawnPosition, out hit, Mathf.Infinity, NavMesh.AllAreas))
        {
            spawnPosition = hit.position;
        }
        GameObject go = PhotonNetwork.InstantiateSceneObject(prefabPath, spawnPosition, Quaternion.identity, 0, new object[0]);
        AIPlayer aiPlayer = go.GetComponent<AIPlayer>();
        aiPlayer.hasSpawned = false;
        aiPlayer.fireEffect.isAuthority = true;
        aiPlayer.navAgent = go.GetComponent<NavMeshAgent>();
        if (aiPlayer.navAgent != null)
        {
            aiPlayer.navAgent.enabled = true;
            aiPlayer.navAgent.updatePosition = aiPlayer.navAgent.updateRotation = false;
        }
        aiPlayer.aiController.enabled = true;
        NetworkedPlayer networkedPlayer = go.GetComponent<NetworkedPlayer>();

        if (networkedPlayer.photonView.isMine)
        {
            // A random normalized point in the 0 to 1 range on both axes is turned into a walkable
            // arena position for the spawn.
            Vector2 mapPos = new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
            networkedPlayer.SetSpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(mapPos, out mapPos));
        }

        PlayerSetupInfo playerSetupInfo = new PlayerSetupInfo();
        playerSetupInfo.headId = PrefabFactory.Instance().RandomHeadPrefabId();
        // Each starter clothing slot adds an id only when the factory returns a non-empty one, so
        // the array holds between zero and four ids.
        List<string> baseClothingIds = new List<string>();
        string clothingId;
        clothingId = PrefabFactory.Instance().RandomStarterHatId();
        if (!string.IsNullOrEmpty(clothingId))
        {
            baseClothingIds.Add(clothingId);
        }
        clothingId = PrefabFactory.Instance().RandomStarterShirtId();
        if (!string.IsNullOrEmpty(clothingId))
        {
            baseClothingIds.Add(clothingId);
        }
        clothingId = PrefabFactory.Instance().RandomStarterPantsId();
        if (!string.IsNullOrEmpty(clothingId))
        {
            baseClothingIds.Add(clothingId);
        }
        clothingId = PrefabFactory.Instance().RandomStarterShoeId();
        if (!string.IsNullOrEmpty(clothingId))
        {
            baseClothingIds.Add(clothingId);
        }
        playerSetupInfo.baseClothingIds = baseClothingIds.ToArray();
        playerSetupInfo.name = GameController.RandomName(true);
        string playerSetupJson = JsonUtility.ToJson(playerSetupInfo);
        // The setup is sent as JSON to all clients; SendOutgoingCommands pushes it out at once
        // instead of waiting for the next network tick.
        networkedPlayer.photonView.RPC("SetUpPlayer", PhotonTargets.All, playerSetupJson, false);
        PhotonNetwork.SendOutgoingCommands();
        // Adds a zeroed scoreboard row keyed by this bot's AI view id.
        MatchManager.Instance().photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, 0, PhotonNetwork.player, aiPlayer.AiPhotonViewId(), 0, 0, 0);

        networkedPlayer.MakeCrate();
        return networkedPlayer;
    }

    [PunRPC]
    void MarkSpectated()
    {
        spectated = true;
    }

    public NetworkedPlayer GetNearestEnemy()
    {
        return MatchManager.Instance().GetNearestEnemy(this);
    }

    /// <summary>
    /// Only the owner sends this bot's head, name and alive state to the newly joined player alone,
    /// because the first SetUpPlayer RPC went out before that player was in the room.
    /// </summary>
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (photonView.isMine)
        {
            PlayerSetupInfo playerSetupInfo = new PlayerSetupInfo();
            playerSetupInfo.headId = headId;
            playerSetupInfo.baseClothingIds = new string[0];
            playerSetupInfo.name = fakeName;
            photonView.RPC("SetUpPlayer", newPlayer, JsonUtility.ToJson(playerSetupInfo), IsAlive());
        }
        base.OnPhotonPlayerConnected(newPlayer);
    }

    /// <summary>
    /// When this client becomes master it takes over the AI: fire authority, an enabled agent moved
    /// by hand, and a running controller. Every other client turns those off so only one client
    /// simulates the bot.
    /// </summary>
    public override void OnMasterClientSwitched(PhotonPlayer newMaster)
    {
        if (PhotonNetwork.player == newMaster)
        {
            fireEffect.isAuthority = true;
            navAgent = GetComponent<NavMeshAgent>();
            if (navAgent != null)
            {
                navAgent.enabled = true;
                navAgent.updatePosition = navAgent.updateRotation = false;
            }
            if (aiController != null)
            {
                aiController.enabled = true;
            }
        }
        else
        {
            fireEffect.isAuthority = false;
            navAgent = GetComponent<NavMeshAgent>();
            if (navAgent != null)
            {
                navAgent.enabled = false;
            }
            if (aiController != null)
            {
                aiController.enabled = false;
            }
        }
    }

    IEnumerator WaitThenDestroyOnceMaster()
    {
        // Waits frame by frame until this client both owns the view and is master, stopping early
        // if the object has been destroyed.
        while (this != null && gameObject != null && photonView != null && !(photonView.isMine && PhotonNetwork.isMasterClient))
        {
            yield return new WaitForEndOfFrame();
        }
        if (this != null && gameObject != null && photonView != null)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    public void WaitThenDestroy(float waitTime)
    {
        StartCoroutine(WaitThenDestroyCR(waitTime));
    }

    /// <summary>
    /// Destroys the networked object after the given delay, with no ownership check.
    /// </summary>
    IEnumerator WaitThenDestroyCR(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        PhotonNetwork.Destroy(gameObject);
    }

    public bool IsFiring()
    {
        if (fireEffect == null)
        {
            return false;
        }
        return fireEffect.IsPlaying();
    }

    [PunRPC]
    protected override void HitCheck(float damage, Vector3 hitPosition, Vector3 hitDirection, int shooterId, int shooterAiPhotonViewId, double hitTime, double timeStamp)
    {
        if (!photonView.isMine || isDead)
            return;

        base.HitCheck(damage, hitPosition, hitDirection, shooterId, shooterAiPhotonViewId, hitTime, timeStamp);

        if (aiController != null)
        {
            PhotonView shooterView = PhotonView.Find(shooterId);
            NetworkedPlayer shooterPlayer;
            if (shooterView != null && NetworkedPlayer.TryGetFromPhotonView(shooterView, out shooterPlayer)
                && shooterPlayer != null)
            {
                aiController.Hit(shooterPlayer);
            }
        }
    }

    /// <summary>
    /// Run speed is reset and the bot is hidden until it spawns. pickupsNavMask allows every nav
    /// area, and regularNavMask is the same mask with the "Pickups" area bit flipped off by XOR.
    /// </summary>
    protected override void Awake()
    {
        modifiedRunSpeed = runSpeed;
        DontDestroyOnLoad(gameObject);
        Hide();
        pickupsNavMask = NavMesh.AllAreas;
        regularNavMask = pickupsNavMask ^ (1 << NavMesh.GetAreaFromName("Pickups"));
    }

    /// <summary>
    /// Decides whether the bot may shoot now. On EASY, against a target whose AiPhotonViewId is
    /// negative, the pause coroutine is started once and shooting is blocked during its pause
    /// windows. Otherwise the bot is violent when a real person is near, when its own off-screen
    /// violence has kicked in, or when its AI target's has.
    /// </summary>
    bool Violent()
    {
        if (GameController.difficulty == Difficulty.EASY)
        {
            if (aiController != null && aiController.target != null && (aiController.target.AiPhotonViewId() < 0))
            {
                if (easyPauseJob == null)
                {
                    easyPauseJob = new Job(EasyPauseCycle());
                }
                if (easyPause)
                {
                    return false;
                }
            }
        }
        return nearRealPeople || ViolentOffScreen() || (aiController != null && aiController.target != null && aiController.target is AIPlayer && ((AIPlayer)aiController.target).ViolentOffScreen());
    }

    Job easyPauseJob;
    bool easyPause;

    /// <summary>
    /// Loops forever: for fireDelay plus 0.5 to 2 seconds the bot may shoot, then it pauses for 0
    /// to 2 seconds. On EASY, with fireDelay 2, pauses come every 2.5 to 4 seconds.
    /// </summary>
    IEnumerator EasyPauseCycle()
    {
        while (true)
        {
            yield return new WaitForSeconds(fireDelay + UnityEngine.Random.Range(0.5f, 2f));
            easyPause = true;
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 2f));
            easyPause = false;
        }
    }

    bool inTeamMode;
    bool checkedTeamMode;
    [SerializeField]
    Material unlitMaterial;

    /// <summary>
    /// Team mode is read from the match once and cached. In DUO or SQUAD the bot is always violent.
    /// </summary>
    bool ViolentOffScreen()
    {
        if(!checkedTeamMode)
        {
            inTeamMode = (MatchManager.Instance().gameType == GameType.DUO || MatchManager.Instance().gameType == GameType.SQUAD);
            checkedTeamMode = true;
        }
        if (inTeamMode)
        {
            return true;
        }

        if (!violentOffScreen)
        {
            // The lerp rises from 0.5 at violentOffScreenStart to 1 at fullViolenceTime and is
            // compared with the bot's random threshold, and once true it stays true. For example,
            // with a threshold of 0.8 and a 210 second window, it turns true after about 126
            // seconds, while any threshold below 0.5 is passed at once.
            violentOffScreen = violentOffScreenThreshold < Mathf.Lerp(0.5f, 1, Mathf.InverseLerp(violentOffScreenStart, fullViolenceTime, Time.time));
        }
        return violentOffScreen;
    }

    void Start()
    {
        // Registers this view in the shared lookup and the match player list before any other
        // setup.
        if (!photonViewDictionary.ContainsKey(photonView))
        {
            photonViewDictionary.Add(photonView, this);
        }
        MatchManager.Instance().AddNetworkedPlayer(this);

        // Puts the bot in its dead or unspawned state until Spawn runs.
        DieStuff(false);
        // A per-bot random cadence spreads the surface checks of many bots across different
        // frames.
        surfaceCheckCadence = UnityEngine.Random.Range(0.25f, 0.3f);

        // Higher difficulty means a stronger aim multiplier, healing at higher health, and a
        // shorter wait before firing. Any value not listed, such as PRO, gets the harshest
        // settings.
        switch (GameController.difficulty)
        {
            case Difficulty.EASY:
                aimStrength = 0.9f;
                healThreshold = 0.3f;
                fireDelay = 2f;
                break;
            case Difficulty.MEDIUM:
                aimStrength = 1f;
                healThreshold = 0.6f;
                fireDelay = 1f;
                break;
            case Difficulty.HARD:
                aimStrength = 2f;
                healThreshold = 0.8f;
                fireDelay = 0.5f;
                break;
            default:
                aimStrength = 12f;
                healThreshold = 0.8f;
                fireDelay = 0f;
                break;
        }

        // Each bot gets its own random threshold, and violence ramps up over 3.5 minutes, or 210
        // seconds, from Start.
        violentOffScreenThreshold = UnityEngine.Random.value;
        violentOffScreenStart = Time.time;
        fullViolenceTime = violentOffScreenStart + 3 * 60 + 30f;

        if (!MatchManager.isInTutorial)
        {
            StartCoroutine(CleanupLoop());
        }
    }

    /// <summary>
    /// Runs every 5 seconds. Non-owners just wait. The owner polls until the match starts, then
    /// keeps sending Die to all clients while the bot has neither spawned nor died, and ends once
    /// it has spawned or is dead.
    /// </summary>
    IEnumerator CleanupLoop()
    {
        bool matchHasStarted = false;
        while (true)
        {
            if (photonView == null || !photonView.isMine)
            {
                yield return new WaitForSeconds(5f);
                continue;
            }

            if (!matchHasStarted && MatchManager.Instance() != null)
            {
                matchHasStarted = MatchManager.Instance().MatchStarted();
                yield return new WaitForSeconds(5f);
            }
            else if (matchHasStarted)
            {
                if (!hasSpawned && !isDead)
                {
                    photonView.RPC("Die", PhotonTargets.All, Vector3.down, 0f);
                    yield return new WaitForSeconds(5f);
                }
                else
                {
                    yield break;
                }
            }
            else
            {
                yield return new WaitForSeconds(5f);
            }
        }
    }

    protected override void Update()
    {
        // Team registration and the spawn display run even for dead bots, before the alive check.
        TryRegisterAsMyTeammate();
        TryShowTeamSpawn();

        if (!IsAlive())
        {
            return;
        }
            
        // Only the owner simulates health, speed, awareness and pathing; remote copies just follow
        // synced state. Both then pose the body and aim pitch.
        if (photonView.isMine)
        {
            // Recent damage decays toward zero at dmgFalloff per second.
            avgDmg = Mathf.MoveTowards(avgDmg, 0, dmgFalloff * Time.deltaTime);
            UpdateRunSpeed();
            CheckForRealPeople();
            ProcessPlayArea();
            AIMovement();
            ProcessHealth();
        }
        else
        {
            SyncedMovement();
        }
        PosePlayer();
        AimUpOrDown();
    }

    float nextCheckForRealPeople = 0f;
    Collider[] realPeopleColliders;
    NetworkedPlayer realPerson = null;
    /// <summary>
    /// Every 1 to 2 seconds, chosen at random, scans all players for a living one with a negative
    /// AiPhotonViewId within 20 units. The flag stays unchanged between scans.
    /// </summary>
    void CheckForRealPeople()
    {
        if (Time.time >= nextCheckForRealPeople)
        {
            nearRealPeople = false;
            foreach (var player in MatchManager.Instance().NetworkedPlayers())
            {
                if (player != null && player.AiPhotonViewId() < 0 && player.IsAlive()
                && (Vector3.SqrMagnitude(player.transform.position - transform.position) < realPeopleSqrDist))
                {
                    nearRealPeople = true;
                    break;
                }
            }
            nextCheckForRealPeople = Time.time + UnityEngine.Random.Range(1f, 2f);
        }
    }

    /// <summary>
    /// After the base spawn the master re-enables the agent and warps it to the new transform
    /// position, so the agent's internal position matches the teleported body.
    /// </summary>
    protected override void Spawn()
    {
        base.Spawn();
        if (PhotonNetwork.isMasterClient && navAgent != null)
        {
            navAgent.enabled = true;
            navAgent.Warp(transform.position);
        }
    }

    float nextMoveTime = 0f;
    /// <summary>
    /// The destination is set only when the agent is active and on the nav mesh. If it is in the
    /// middle of an off-mesh link, a cancel is flagged so AIMovement warps out of the link on its
    /// next run.
    /// </summary>
    public void SetDestination(Vector3 destination)
    {

        if (navAgent != null && navAgent.isActiveAndEnabled && navAgent.isOnNavMesh)
        {
            if (navAgent.isOnOffMeshLink)
            {
                cancelOffMeshLink = true;
            }
            navAgent.destination = destination;
        }
    }

    [PunRPC]
    protected void Remove()
    {
        if (PhotonNetwork.isMasterClient && this != null && photonView != null)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    public void DoDie()
    {
        if (aiController != null)
        {
            aiController.Die();
        }
    }

    /// <summary>
    /// Dying always disables the agent. If destroy is set, the master removes the object after 3
    /// seconds.
    /// </summary>
    protected override void DieStuff(bool destroy = false)
    {
        base.DieStuff(destroy);
        if (navAgent != null)
        {
            navAgent.enabled = false;
        }
        if (destroy)
        {
            StartCoroutine(WaitThenDestroy());
        }
    }

    IEnumerator WaitThenDestroy()
    {
        yield return new WaitForSeconds(3);
        if (PhotonNetwork.isMasterClient && this != null && photonView != null)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    bool isStopped;
    bool cancelOffMeshLink;
    float nextGrenadeThrowTry;
    float nextBestWeaponCheck;

    /// <summary>
    /// Adds or removes nav area bit 3 from the agent's area mask, changing which areas its paths
    /// may cross.
    /// </summary>
    public void GetPickups(bool allow)
    {
        if (navAgent == null)
        {
            return;
        }

        if (allow)
        {
            navAgent.areaMask |= (1 << 3);
        }
        else
        {
            navAgent.areaMask &= ~(1 << 3);
        }
    }

    /// <summary>
    /// Resets the aim point to 6 units ahead of the body's facing, or in a random horizontal
    /// direction if there is no body.
    /// </summary>
    public void ZeroSmoothedTarget()
    {
        if (body != null && body.bodyPivot != null)
        {
            smoothedTarget = transform.position + body.bodyPivot.forward.normalized * 6;
        }
        else
        {
            smoothedTarget = transform.position + (Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward * 6);
        }
    }

    /// <summary>
    /// At most one attempt per scheduled time. A grenade is thrown only when the bot has one and
    /// its living target is at least 3 units away and within 10 degrees of the body's facing. The
    /// next try is rescheduled whether or not it threw, sooner on higher difficulty.
    /// </summary>
    void TryThrowGrenade()
    {
        if (Time.time >= nextGrenadeThrowTry)
        {
            if (grenades > 0 && aiController.target != null && aiController.target.IsAlive())
            {
                if (Vector3.SqrMagnitude(transform.position - aiController.target.transform.position) >= 3 * 3 &&
                Vector3.Angle(bodyRotation * Vector3.forward, aiController.target.transform.position - transform.position) < 10f)
                {
                    UseGrenade();
                }
            }
            switch (GameController.difficulty)
            {
                case Difficulty.EASY:
                    nextGrenadeThrowTry = Time.time + UnityEngine.Random.Range(6f, 16f);
                    break;
                case Difficulty.MEDIUM:
                    nextGrenadeThrowTry = Time.time + UnityEngine.Random.Range(4f, 10f);
                    break;
                case Difficulty.HARD:
                    nextGrenadeThrowTry = Time.time + UnityEngine.Random.Range(2f, 6f);
                    break;
                default:
                    nextGrenadeThrowTry = Time.time + UnityEngine.Random.Range(1f, 3f);
                    break;
            }
        }
    }

    /// <summary>
    /// Re-evaluated every 0.5 to 1 seconds. Within 5 units of the target the order is shotgun, SMG,
    /// rifle. Farther out it is rifle, SMG, shotgun. A gun counts only if its descriptor exists and
    /// it has ammo, and the pistol comes last.
    /// </summary>
    void SelectBestWeapon()
    {
        if (Time.time >= nextBestWeaponCheck)
        {
            // Prefer shotgun when close
            if (aiController.target != null && Vector3.SqrMagnitude(transform.position - aiController.target.transform.position) < 5 * 5)
            {
                if (shotgunDescriptor != null && shotgunAmmo > 0)
                {
                    if (currentGunDescriptor != shotgunDescriptor)
                    {
                        SwitchToGun(Gun.Type.SHOTGUN);
                    }
                }
                else if (smgDescriptor != null && smgAmmo > 0)
                {
                    if (currentGunDescriptor != smgDescriptor)
                    {
                        SwitchToGun(Gun.Type.SMG);
                    }
                }
                else if (rifleDescriptor != null && rifleAmmo > 0)
                {
                    if (currentGunDescriptor != rifleDescriptor)
                    {
                        SwitchToGun(Gun.Type.RIFLE);
                    }
                }
                else if (currentGunDescriptor != pistolDescriptor)
                    if (currentGunDescriptor != pistolDescriptor)
                    {
                        SwitchToGun(Gun.Type.PISTOL);
                    }
            }
            else
            {
                if (rifleDescriptor != null && rifleAmmo > 0)
                {
                    if (currentGunDescriptor != rifleDescriptor)
                    {
                        SwitchToGun(Gun.Type.RIFLE);
                    }
                }
                else if (smgDescriptor != null && smgAmmo > 0)
                {
                    if (currentGunDescriptor != smgDescriptor)
                    {
                        SwitchToGun(Gun.Type.SMG);
                    }
                }
                else if (shotgunDescriptor != null && shotgunAmmo > 0)
                {
                    if (currentGunDescriptor != shotgunDescriptor)
                    {
                        SwitchToGun(Gun.Type.SHOTGUN);
                    }
                }
                else if (currentGunDescriptor != pistolDescriptor)
                    if (currentGunDescriptor != pistolDescriptor)
                    {
                        SwitchToGun(Gun.Type.PISTOL);
                    }
            }
            nextBestWeaponCheck = Time.time + UnityEngine.Random.Range(.5f, 1f);
        }
    }

    float pauseFiringUntil;
    /// <summary>
    /// Briefly suppresses fire: for 0.1 to 0.3 seconds AIMovement clears fwdStrafe, which stops the
    /// fire effect.
    /// </summary>
    public void PauseFiring()
    {
        pauseFiringUntil = Time.time + UnityEngine.Random.Range(0.1f, 0.3f);
    }
    Vector3 lastOffMeshEndPos;

    Vector3 smoothedTarget;
    float smoothSpeed;
    float smoothTimeOffset;
    float smoothPerlinOffset;
    float aimStrength;
    Quaternion bodyRotation = Quaternion.identity;
    NavMeshHit surfaceHit;
    float surfaceCheckCadence = 0.25f;
    float nextSurfaceCheck = 0.25f;
    [HideInInspector]
    public float stutterStepMultiplier = 1f;
    Vector3 lastAiPosition;
    NetworkedPlayer lastAimBreakTarget;
    int numAimBreaks;
    bool aimIsBroken;
    float healThreshold = 0.6f;
    /// <summary>
    /// Runs every frame on the owner. It chooses a weapon, moves the transform along the agent's
    /// path, including off-mesh links, smooths an aim point toward the target, turns the body, and
    /// starts or stops firing through RPCs. moveVelocity is derived from the frame's displacement.
    /// </summary>
    void AIMovement()
    {
        SelectBestWeapon();

        if (aiController == null || navAgent == null)
        {
            return;
        }

        lastAiPosition = transform.position;

        // The nav mesh is sampled within 0.5 units of the agent's next position, and the body's
        // footstep surface changes only when the area mask differs from the last one.
        if (Time.time > nextSurfaceCheck)
        {
            if (NavMesh.SamplePosition(navAgent.nextPosition, out surfaceHit, 0.5f, NavMesh.AllAreas))
            {
                if (surfaceHit.mask != lastArea)
                {
                    if (body != null)
                    {
                        body.surfaceType = FootstepZone.NavMaskToSurfaceType(surfaceHit.mask);
                    }
                    lastArea = surfaceHit.mask;
                }
            }
            nextSurfaceCheck = Time.time + surfaceCheckCadence;
        }

        // Zero marks "not yet chosen", so each bot lazily picks its own noise offsets and bots do
        // not sway in sync.
        if (smoothTimeOffset == 0)
        {
            smoothTimeOffset = UnityEngine.Random.Range(0f, 100f);
        }
        if (smoothPerlinOffset == 0)
        {
            smoothPerlinOffset = UnityEngine.Random.Range(0f, 100f);
        }
        Vector3 movement;
        // On an activated link the bot walks straight toward the link end at agent speed and
        // remembers that end. If the link is no longer activated, it keeps heading to the
        // remembered end.
        if (navAgent.isOnOffMeshLink)
        {
            if (navAgent.currentOffMeshLinkData.activated)
            {
                movement = Vector3.MoveTowards(transform.position, navAgent.currentOffMeshLinkData.endPos, navAgent.speed * Time.deltaTime);
                lastOffMeshEndPos = navAgent.currentOffMeshLinkData.endPos;
            }
            else
            {
                movement = Vector3.MoveTowards(transform.position, lastOffMeshEndPos, navAgent.speed * Time.deltaTime);
            }
        }
        else
        {
            movement = navAgent.nextPosition;
        }

        Vector3 selfToMovement = (movement - transform.position);

        // Base turn rate in degrees per second: 480 on HARD and 960 on PRO. It drops to 200 while
        // aiming or intending to fire.
        float rotationSpeed = 240f;


        switch (GameController.difficulty)
        {
            case Difficulty.HARD:
                rotationSpeed *= 2;
                break;
            case Difficulty.PRO:
                rotationSpeed *= 4;
                break;
        }

        // With no movement the current rotation is kept, since LookRotation of a zero vector has
        // no direction.
        Quaternion ideal = selfToMovement == Vector3.zero ? bodyRotation : Quaternion.LookRotation(selfToMovement.normalized, Vector3.up);

        bool shouldLook = false;
        // stutterStepMultiplier scales speed and recovers toward 1 at one unit per second.
        navAgent.speed = speedMultiplier * RunSpeed() * stutterStepMultiplier;
        if (stutterStepMultiplier != 1f)
        {
            stutterStepMultiplier = Mathf.MoveTowards(stutterStepMultiplier, 1f, Time.deltaTime);
        }
        Vector2 fwdStrafe = Vector2.zero;

        if (aiController.target != null && aiController.target.IsAlive())
        {
            // Perlin noise in 0 to 1 maps to a smoothing speed of 0 to 10, which is then scaled by
            // aimStrength. At 6 or above the aim snaps to the target. With EASY's 0.9 that needs
            // noise of at least about 0.67, while the default 12 needs only 0.5.
            smoothSpeed = Mathf.Lerp(0f, 10f, Mathf.InverseLerp(0f, 1f, Mathf.PerlinNoise(smoothPerlinOffset, Time.time + smoothTimeOffset)));
            smoothSpeed *= aimStrength;
            if (smoothSpeed >= 6)
            {
                smoothedTarget = aiController.target.transform.position;
            }
            else
            {
                smoothedTarget = Vector3.Lerp(smoothedTarget, aiController.target.transform.position, smoothSpeed * Time.deltaTime);
            }

            Vector3 targetDir = aiController.target.transform.position - transform.position;
            Vector3 smoothedTargetDir = smoothedTarget - transform.position;
            float magnitude = targetDir.magnitude;
            targetDir.y = 0;
            // Within weapon range, a ray from half a unit above the feet to the target decides
            // line of sight. Anything on layer 10 in between blocks the shot.
            if (magnitude < range)
            {
                if (!Physics.Raycast(transform.position + Vector3.up * 0.5f, targetDir.normalized, magnitude, 1 << 10))
                {
                    // With a clear line the bot walks instead of running and faces the smoothed
                    // aim point, and a nonzero fwdStrafe is what later counts as fire intent.
                    fwdStrafe = new Vector2(smoothedTargetDir.x, smoothedTargetDir.z).normalized;
                    navAgent.speed = walkSpeed;
                    ideal = smoothedTargetDir == Vector3.zero ? bodyRotation : Quaternion.LookRotation(smoothedTargetDir.normalized, Vector3.up);
                    rotationSpeed = 200f;
                    aimIsBroken = false;
                    if (aiController != null)
                    {
                        lastAimBreakTarget = aiController.target;
                    }
                }
                else
                {
                    if (aiController != null)
                    {
                        if (aiController.target != null && aiController.target.AiPhotonViewId() < 0) // If aiming at real person and real person isn't visible
                        {
                            // Only the switch from visible to blocked counts as one break for the
                            // same target. The third break triggers Berzerk and the count resets,
                            // and a new target restarts tracking.
                            if (aiController.target == lastAimBreakTarget)
                            {
                                if (!aimIsBroken)
                                {
                                    numAimBreaks += 1;
                                    if (numAimBreaks >= 3)
                                    {
                                        if (aiController != null)
                                        {
                                            aiController.Berzerk();
                                        }
                                        numAimBreaks = 0;
                                    }
                                }
                            }
                            else
                            {
                                lastAimBreakTarget = aiController.target;
                            }
                            aimIsBroken = true; // Count this as an aim break
                        }
                        else
                        {
                            lastAimBreakTarget = null;
                            numAimBreaks = 0;
                        }
                    }
                }
            }
            shouldLook = true;
        }
        else
        {
            // Without a living target, the aim point moves along with the bot so its offset from
            // the bot stays the same.
            smoothedTarget += selfToMovement;
        }


        if (Time.time < pauseFiringUntil) // Firing is paused for a short random amount of time.
        {
            fwdStrafe = Vector2.zero;
        }

        if (fwdStrafe != Vector2.zero && Violent())
        {
            if (fireIntentStart == -1f)
            {
                fireIntentStart = Time.time;
            }
            // Firing starts only after fire intent has lasted fireDelay seconds without a break;
            // on HARD that is 0.5 seconds. Grenades are tried only once that delay has passed.
            if (Time.time > fireIntentStart + fireDelay)
            {
                if (!fireEffect.IsPlaying())
                {
                    photonView.RPC("StartFireEffect", PhotonTargets.All);
                }
                TryThrowGrenade();
            }
            lastAim = Time.time;
        }
        else
        {
            // Losing intent stops a playing fire effect for everyone and clears the intent timer.
            if (fireEffect.IsPlaying())
            {
                fireIntentStart = -1f;
                photonView.RPC("StopFireEffect", PhotonTargets.All);
            }
            else
            {
                if (fireIntentStart != -1f)
                {
                    fireIntentStart = -1f;
                }
            }
        }
        if (fireIntentStart != -1f)
        {
            rotationSpeed = 200f;
        }

        // The transform is moved by hand because the agent does not update position. A pending
        // cancel warps the agent to where the body is, ending the link. Otherwise the link is
        // completed only when the body lands exactly on its end point.
        if (navAgent.isOnOffMeshLink)
        {
            if (cancelOffMeshLink)
            {
                navAgent.Warp(transform.position);
                cancelOffMeshLink = false;
            }
            else if (navAgent.currentOffMeshLinkData.activated)
            {
                transform.position = movement;
                if (transform.position == navAgent.currentOffMeshLinkData.endPos)
                {
                    navAgent.CompleteOffMeshLink();
                }
            }
            else
            {
                transform.position = movement;
                if (transform.position == lastOffMeshEndPos)
                {
                    navAgent.CompleteOffMeshLink();
                }
            }
        }
        else
        {
            transform.position = movement;
            cancelOffMeshLink = false;
        }

        bodyRotation = Quaternion.RotateTowards(bodyRotation, ideal, Time.deltaTime * rotationSpeed);
        moveVelocity = (transform.position - lastAiPosition) / Time.deltaTime;
    }

    protected override void PosePlayer()
    {
        // Displacement since the last pose is flattened, and under 0.01 units it counts as
        // standing still, so tiny jitter does not drive walk animation.
        Vector3 velocity = (transform.position - lastPos);

        velocity.y = 0;
        if (velocity.magnitude < 0.01f)
        {
            velocity = Vector3.zero;
        }
        moveDirection = Vector3.Lerp(moveDirection, velocity, .2f);

        // Only the owner sets body rotation from bodyRotation.
        if (photonView.isMine && body != null && body.bodyPivot != null)
        {
            body.bodyPivot.rotation = bodyRotation;
        }

        if (body != null && body.headPivot != null)
        {
            body.headPivot.localRotation = Quaternion.identity;
        }
        // While moving, the legs face a direction computed from travel and body facing; while
        // standing, they face the body and play the idle or idle-shoot animation. The legs turn
        // toward their target at 40 units per second.
        if (velocity != Vector3.zero)
        {
            if (body != null && body.bodyPivot != null)
            {
                targetLegDirection = ComputeLegDirection(moveDirection, body.bodyPivot.forward);
            }
        }
        else
        {
            if (fireEffect.IsPlaying())
            {
                AnimTransition(AnimationState.IDLE_SHOOT);
            }
            else
            {
                AnimTransition(AnimationState.IDLE);
            }

            if (body != null && body.bodyPivot != null)
            {
                targetLegDirection = body.bodyPivot.forward;
            }
        }
        if (body != null && body.legsPivot != null)
        {
            body.legsPivot.forward = Vector3.MoveTowards(body.legsPivot.forward, targetLegDirection, 40 * Time.deltaTime);
        }
        lastPos = transform.position;
    }

    /// <summary>
    /// Tells the match manager this bot is gone, if the manager still exists during teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (MatchManager.Instance() != null)
        {
            MatchManager.Instance().OnAILeft(this);
        }
    }

    /// <summary>
    /// Healing is wanted when target health is at or below the difficulty threshold and a health
    /// pack is held; EASY waits until 0.3, HARD heals at 0.8.
    /// </summary>
    public bool ShouldHeal()
    {
        if (healthTarget <= healThreshold && healthPacks > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only when no rifle, shotgun or SMG with ammo is held; the pistol never counts.
    /// </summary>
    public bool NeedsGun()
    {
        if (rifleDescriptor != null && rifleAmmo > 0)
        {
            return false;
        }
        if (shotgunDescriptor != null && shotgunAmmo > 0)
        {
            return false;
        }
        if (smgDescriptor != null && smgAmmo > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True only when the given slot is empty, whatever its ammo; any type other than SMG, shotgun
    /// or rifle returns false.
    /// </summary>
    public bool NeedsGunType(Gun.Type gunType)
    {
        switch (gunType)
        {
            case Gun.Type.SMG:
                if (smgDescriptor == null)
                {
                    return true;
                }
                break;
            case Gun.Type.SHOTGUN:
                if (shotgunDescriptor == null)
                {
                    return true;
                }
                break;
            case Gun.Type.RIFLE:
                if (rifleDescriptor == null)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// True if any gun in the crate fills an empty gun slot. Non-gun items are skipped, and a null
    /// crate gives false.
    /// </summary>
    public bool NeedsGunFromCrate(CratePickup crate)
    {
        if (crate == null)
        {
            return false;
        }
        GunPickup gunPickup;
        foreach (var item in crate.contents)
        {
            gunPickup = item as GunPickup;
            if (gunPickup != null && NeedsGunType(gunPickup.GetGunType()))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Forwards teammate events to the controller, if one is assigned.
    /// </summary>
    public override void InformOfAttackedTeammate(NetworkedPlayer attacker)
    {
        if (aiController != null)
        {
            aiController.TeammateHit(attacker);
        }
    }

    public virtual void InformOfAttackingTeammate(NetworkedPlayer target)
    {
        if (aiController != null)
        {
            aiController.TeammateAttacking(target);
        }
    }
}
