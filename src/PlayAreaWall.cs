/*
 * Runs a shrinking circular play zone for a networked match. Each stage counts down, then moves
 * and shrinks the wall in a straight line from lastPosition/lastRadius to nextPosition/nextRadius
 * over that stage's shrink time. Only the photonView owner advances the stage, picks the next
 * target and posts announcements. It pushes the full state to other clients with the buffered
 * SyncValues RPC. Each frame, Update copies the current circles into public statics read by
 * ClosestInside, IsInArea and DamageAndVolume, and into global shader values and the minimap. In
 * AR mode, LateUpdate eases a view size that drives shader culling, the AR frame and ArCullTest.
 */
using UnityEngine;
using UnityEngine.AI;

[ExecuteInEditMode]
public class PlayAreaWall : Photon.MonoBehaviour {
    [SerializeField]
    private GameObject[] stages;

    [SerializeField]
    private SafeAreaLine[] safeLines;
    [SerializeField]
    private Transform safeZoneTransform;

    [SerializeField]
    private Material wallMaterial;

    [SerializeField]
    float radiusMultiplier = 1;

    /// <summary>
    /// Set in Awake only in play mode, so Instance() returns null in the editor and before Awake
    /// runs.
    /// </summary>
    private static PlayAreaWall _instance;

    /// <summary>
    /// The safe zone is the circle the wall is heading toward during a shrink; its center and
    /// radius are meaningful only while safeZoneActive is true.
    /// </summary>
    public static bool safeZoneActive = false;
    public static Vector3 safeZoneCenter = Vector3.zero;
    public static float safeZoneRadius = 0;

    /// <summary>
    /// The play zone is the wall's current circle; while playZoneActive is false, every query
    /// treats the whole map as inside.
    /// </summary>
    public static bool playZoneActive = false;
    public static Vector3 playZoneCenter = Vector3.zero;
    public static float playZoneRadius = 0;

    /// <summary>
    /// Static copy of stage for DamageAndVolume; it is updated only when a new stage's shrink
    /// begins.
    /// </summary>
    public static int stage_static = 0;

    [SerializeField]
    public Vector3 lastPosition;
    [SerializeField]
    public Vector3 nextPosition;
    [SerializeField]
    public float lastRadius;
    [SerializeField]
    public float nextRadius;
    /// <summary>
    /// 0 at the start of a shrink and 1 once the shrink time has fully elapsed; it drives every
    /// lerp in Update.
    /// </summary>
    [SerializeField]
    public float interpolationParam;
    [SerializeField]
    public int stage;
    /// <summary>
    /// Countdown before the current stage's shrink; the shrink path in Update runs only once this
    /// reaches 0.
    /// </summary>
    [SerializeField]
    public float remainingTimeToStart;
    [SerializeField]
    public float timeToShrink;
    [SerializeField]
    public float remainingTimeToShrink;

    // AR mode
    bool arModeResolved;
    bool arMode;
    /// <summary>
    /// Reads GameController.arMode once and caches it, so later changes to that flag are not picked
    /// up by this component.
    /// </summary>
    bool ArMode() {
        if (!arModeResolved) {
            arMode = GameController.arMode;
            arModeResolved = true;
        }
        return arMode;
    }

    /// <summary>
    /// Starts at -1 so stage 0 counts as a new stage on the first shrink.
    /// </summary>
    int lastStage = -1;
    bool timeShowing;
    float lastInterpolationParam;
    float xzScale;
    float prevTime;
    int lastMinutes;
    int lastSeconds;
    /// <summary>
    /// Added to the stage in the tutorial when choosing stage objects, safe lines and texture
    /// scale, so tutorial stage 0 uses the visuals at index 2.
    /// </summary>
    const int visualTutorialCorrection = 2;
    bool lastArEnable;
    /// <summary>
    /// Last values sent to the shader, so SetMaterialArProperties can skip writes that would not
    /// change anything.
    /// </summary>
    Vector4 lastArCenter = Vector3.zero;
    float lastArSize = 1;
    float arViewSize = 1;
    float arViewSizeTarget = 1;
    Vector4 arViewCenter = Vector4.zero;

    [SerializeField]
    Transform arFrameTransform;
    [SerializeField]
    Transform arPhysicalTransform;

    void Awake() {
        // With ExecuteInEditMode this also runs in the editor; there it only resets shader globals
        // (radius 1000, AR culling off) and skips all runtime setup.
        if (Application.isEditor && !Application.isPlaying) {
            SetMaterialArProperties(false, Vector3.zero, 0, true);
            SetMaterialProperties(Vector3.zero, 1000);
            return;
        }
        _instance = this;
        // Outside AR mode the AR frame objects are destroyed right away, and every later AR helper
        // returns early.
        if (!ArMode()) {
            if (arFrameTransform != null) {
                DestroyImmediate(arFrameTransform.gameObject);
            }
            if (arPhysicalTransform != null) {
                DestroyImmediate(arPhysicalTransform.gameObject);
            }
        }
    }

    public static PlayAreaWall Instance() {
        return _instance;
    }

    /// <summary>
    /// Sets up stage 0 on each client. Outside the tutorial, the first countdown also includes the
    /// match start timer.
    /// </summary>
    void Start()
    {
        if (Application.isEditor && !Application.isPlaying) {
            return;
        }
        playZoneActive = false;
        safeZoneActive = false;
        stage = 0;
        if (MatchManager.isInTutorial)
        {
            remainingTimeToStart = TimeToStart(stage);
        }
        else
        {
            remainingTimeToStart = TimeToStart(stage) + MatchManager.StartTimerLength();
        }
        interpolationParam = 0;
        lastPosition = transform.position;
        // Opening radius before the first shrink: 175, or 80 in the tutorial.
        lastRadius = 175;
        if (MatchManager.isInTutorial) {
            lastRadius = 80;
        }
        nextRadius = Radius(stage);
        // With the default Radius(0) = 120 and multiplier 1, deltaRadius is 175 - 120 = 55.
        float deltaRadius = lastRadius - nextRadius;
        nextPosition = lastPosition;
        if (MatchManager.isInTutorial) {
            lastPosition = TutorialManager.Current().zoneStartPosition.position;
        }
        if (MatchManager.isInTutorial) {
            nextPosition = TutorialManager.Current().zoneStartPosition.position;
        } else {
            // The offset is at most deltaRadius, so the next circle always fits inside the current
            // one; with delta 55 the center moves between 13.75 and 55 units in a random
            // direction.
            nextPosition = lastPosition + Quaternion.Euler(0, Random.Range(0, 360), 0) * Vector3.forward * Random.Range(deltaRadius/4, deltaRadius);
        }
        timeToShrink = TimeToShrink(stage);
        remainingTimeToShrink = timeToShrink;
        xzScale = lastRadius;

        SetMaterialProperties(new Vector4(lastPosition.x, 0, lastPosition.z, 1), 175 * radiusMultiplier);
        SetMaterialArProperties(ArMode(), Vector3.zero, 1, true);
        HideTime();  
    }

    /// <summary>
    /// If the point lies outside the chosen circle in x/z, it is pulled onto the line toward the
    /// center, 1 unit inside the edge, keeping its y. Example: center (0,0,0), radius 10, point
    /// (20,5,0) gives (9,5,0). When safeZoneOnly is set but the safe zone is inactive, the play
    /// zone is used instead. A radius of 0 or less returns the point unchanged.
    /// </summary>
    public static Vector3 ClosestInside(Vector3 position, bool safeZoneOnly) {
        Vector3 direction;
        if (safeZoneOnly && safeZoneActive) {
            if (safeZoneRadius <= 0) {
                return position;
            }
            direction = new Vector3(position.x - safeZoneCenter.x, 0, position.z - safeZoneCenter.z);
            if (direction.magnitude <= safeZoneRadius) {
                return position;
            }
            Vector3 maxInside = safeZoneCenter + direction.normalized * (safeZoneRadius - 1);
            maxInside.y = position.y;
            return maxInside;
        } else {
            if (!playZoneActive) {
                return position;
            }
            if (playZoneRadius <= 0) {
                return position;
            }
            direction = new Vector3(position.x - playZoneCenter.x, 0, position.z - playZoneCenter.z);
            if (direction.magnitude <= playZoneRadius) {
                return position;
            }
            Vector3 maxInside = playZoneCenter + direction.normalized * (playZoneRadius - 1);
            maxInside.y = position.y;
            return maxInside;
        }
    }

    /// <summary>
    /// Uses a strict, x/z-only distance test. A safe zone with radius 0 contains nothing, while an
    /// inactive play zone contains everything.
    /// </summary>
    public static bool IsInArea(Vector3 position, bool safeZoneOnly) {
        if (safeZoneOnly && safeZoneActive) {
            return Vector2.Distance(new Vector2(position.x, position.z), new Vector2(safeZoneCenter.x, safeZoneCenter.z)) < safeZoneRadius;
        } else {
            if (!playZoneActive) {
                return true;
            }
            return Vector2.Distance(new Vector2(position.x, position.z), new Vector2(playZoneCenter.x, playZoneCenter.z)) < playZoneRadius;
        }
    }

    /// <summary>
    /// Damage is 0 inside the wall or while the play zone is inactive. Outside, it comes from the
    /// per-stage server list (or the built-in defaults), and stages past the end use the last
    /// entry. Volume is 1 outside the wall. Inside, it ramps over the last 15 units and is squared:
    /// with radius 50 and distance 42.5, InverseLerp gives 0.5, so volume is 0.25.
    /// </summary>
    public static void DamageAndVolume(Vector3 position, out float damage, out float volume) {
        damage = 0;
        volume = 0;
        float distance = Vector2.Distance(new Vector2(position.x, position.z), new Vector2(playZoneCenter.x, playZoneCenter.z));
        if (!playZoneActive || distance <= playZoneRadius) {
            damage = 0;
        } else {
            float[] damages = ServerSideSettings.CurrentSettings().zoneDamages;
            if (damages == null || damages.Length == 0) {
                damages = new float[]{0.01f, 0.018f, 0.025f, 0.04f, 0.08f, 0.12f, 0.2f};
            }
            if (stage_static >= 0 && stage_static < damages.Length) {
                damage = damages[stage_static];
            } else {
                damage = damages[damages.Length - 1];
            }
        }
        if (playZoneActive) {
            if (distance > playZoneRadius) {
                volume = 1.0f;
            } else {
                volume = Mathf.Clamp01(Mathf.InverseLerp(playZoneRadius - 15, playZoneRadius, distance));
                volume *= volume;
            }
        } else {
            volume = 0;
        }
    }

    /// <summary>
    /// True only on the frame where the countdown drops from at or above value to below it, so each
    /// threshold fires once per countdown.
    /// </summary>
    private bool DidCrossTime(float previous, float next, float value) {
        if (previous >= value && next < value) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// timeShowing keeps the minimap from getting repeated show or hide calls; it is called only
    /// when the state changes.
    /// </summary>
    private void ShowTime() {
        if (!timeShowing) {
            MiniMap.Instance().ShowTime();
        }
        timeShowing = true;
    }

    private void HideTime() {
        if (timeShowing) {
            MiniMap.Instance().HideTime();
        }
        timeShowing = false;
    }
    
    /// <summary>
    /// Sent to all clients by the owner when a shrink begins.
    /// </summary>
    [PunRPC]
    protected void PlayShrinkSound() {
        SoundManager.PlaySound2D(GameSound.Gameplay_Gas_Alarm, 0.5f);
    }

    void Update()
    {
        if (Application.isEditor && !Application.isPlaying) {
            return;
        }

        // This is the section that controls the wall progression
        if (remainingTimeToStart <= 0 && !((nextPosition == lastPosition) && (nextRadius == lastRadius))) {
            // interpolationParam is computed from the remaining time before it is decremented, so
            // it reaches 1 on the frame after the timer hits 0. Example: timeToShrink 30 and 15 s
            // remaining gives 0.5. This branch is skipped when the next circle equals the last,
            // for example once the last and next radius are both 0 and the position is unchanged.
            interpolationParam = Mathf.InverseLerp(timeToShrink, 0, remainingTimeToShrink);
            prevTime = remainingTimeToShrink;
            remainingTimeToShrink -= Time.deltaTime;
            if (remainingTimeToShrink < 0) {
                remainingTimeToShrink = 0;
            }
            // Rotate the safe area a little.
            if (nextRadius > 0) {
                // Turns at 175 / nextRadius degrees per second: nextRadius 35 gives 5°/s. The
                // guard avoids dividing by zero on the final stage.
                safeZoneTransform.Rotate(Vector3.up * Time.deltaTime * 175 / nextRadius);
            }
        } else {
            // In tutorial maps the timers stay frozen until the play zone should start
            if (MatchManager.isInTutorial && !TutorialManager.Current().ShouldDoPlayZone()) {
                // Returning here also skips the minimap and interpolation updates below for this
                // frame.
                return;
            } else {
                prevTime = remainingTimeToStart;
                remainingTimeToStart -= Time.deltaTime;
                // Clamped at 0. Announcements are made only by the owner, only while the countdown
                // is still positive, and only when the zone still has a radius.
                if (remainingTimeToStart < 0) {
                    remainingTimeToStart = 0;
                } else if (lastRadius > 0 && photonView.isMine) {
                    bool notified = false;
                    // The else-if chain posts at most one message per frame, at the 120, 90, 60,
                    // 30, 10 and 5 second marks. Each passes a message key, an argument and a
                    // display duration to UIManager's PostMessage RPC.
                    if (DidCrossTime(prevTime, remainingTimeToStart, 120)) {
                        UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, "gr_186", "2", 5f);
                        notified = true;    
                    }
                    else if (DidCrossTime(prevTime, remainingTimeToStart, 90)) {
                        UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, "gr_74", "90", 5f);
                        notified = true;
                    }
                    else if (DidCrossTime(prevTime, remainingTimeToStart, 60)) {
                        UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, "gr_186", "1", 5f);
                        notified = true;
                    }
                    else if (DidCrossTime(prevTime, remainingTimeToStart, 30))
                    {
                        UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, "gr_74", "30", 5f);
                        notified = true;
                    }
                    else if (DidCrossTime(prevTime, remainingTimeToStart, 10))
                    {
                        UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, "gr_74", "10", 3f);
                        notified = true;
                    }
                    else if (DidCrossTime(prevTime, remainingTimeToStart, 5))
                    {
                        UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, "gr_74", "5", 3f);
                        notified = true;
                    }
                    if (notified) {
                        // Resends the full state so other clients realign their countdown;
                        // OthersBuffered also reaches clients that join later.
                        photonView.RPC("SyncValues", PhotonTargets.OthersBuffered, interpolationParam, lastPosition, nextPosition, lastRadius, nextRadius, stage, remainingTimeToStart, timeToShrink, remainingTimeToShrink);
                    }
                }
            }
        }

        // Update the current time on MiniMap
        if (remainingTimeToStart > 0) {
            ShowTime();
            // Example: 125.7 s gives 2 minutes and 5 seconds.
            int minutes = Mathf.FloorToInt(remainingTimeToStart) / 60;
            int seconds = Mathf.FloorToInt(remainingTimeToStart % 60);
            // The minimap is updated only when the displayed minute or second changes.
            if (lastSeconds != seconds || lastMinutes != minutes) {
                MiniMap.Instance().UpdateTime(minutes, seconds);
                lastMinutes = minutes;
                lastSeconds = seconds;
            }
        } else {
            HideTime();
        }

        // Runs only on frames where the interpolation value changed, whether from the local shrink
        // or from SyncValues, so static, shader and minimap updates happen during shrinks and
        // resets.
        if (interpolationParam != lastInterpolationParam) {
            // A previous value of 0 marks the first changed frame of a new shrink.
            if (lastInterpolationParam == 0) {
                // The shrink has just begun
                if (photonView.isMine && lastRadius > 0) {
                    // The message key depends on whether the zone will close fully (nextRadius 0).
                    // The display time is shortened to timeToShrink - 2 when the shrink is shorter
                    // than 7 s.
                    UIManager.Instance().photonView.RPC("PostMessage", PhotonTargets.All, nextRadius > 0 ? "gr_75" : "gr_187", string.Empty, Mathf.Min(timeToShrink - 2, 5f));
                    photonView.RPC("PlayShrinkSound", PhotonTargets.All);
                    photonView.RPC("SyncValues", PhotonTargets.OthersBuffered, interpolationParam, lastPosition, nextPosition, lastRadius, nextRadius, stage, remainingTimeToStart, timeToShrink, remainingTimeToShrink);
                }
                // Stage visuals are swapped only for a new stage; in the tutorial, stage 0 is
                // always refreshed.
                if (stage != lastStage || (stage == 0 && MatchManager.isInTutorial)) {
                    stage_static = stage;
                    // Example: tutorial stage 1 maps to index 3, clamped to the last stage object.
                    int activeStage = stage;
                    if (MatchManager.isInTutorial) {
                        activeStage += visualTutorialCorrection;
                    }
                    if (activeStage < 0) {
                        activeStage = 0;
                    } else if (activeStage >= stages.Length) {
                        activeStage = stages.Length - 1;  // The end stage
                    }
                    // Exactly one stage object stays active.
                    for (int i = 0; i < stages.Length; i++) {
                        if (i == activeStage) {
                            stages[i].SetActive(true);
                        } else {
                            stages[i].SetActive(false);
                        }
                    }
                    // Start new stage for all other stuff here

                    int stageIndex = stage;
                    if (MatchManager.isInTutorial) {
                        stageIndex += visualTutorialCorrection;
                    }
                    if (stageIndex < 0) {
                        stageIndex = 0;
                    } else if (stageIndex >= safeLines.Length) {
                        stageIndex = safeLines.Length - 1;  // The end stage
                    }

                    // The play zone becomes active at the first shrink. The safe zone becomes
                    // active only if a safe line exists at the chosen index.
                    playZoneActive = true;
                    safeZoneActive = false;
                    SafeAreaLine activeLine = null;
                    for (int i = 0; i < safeLines.Length; i++) {
                        if (i == stageIndex) {
                            activeLine = safeLines[i];
                            safeLines[i].gameObject.SetActive(true);
                            safeZoneActive = true;
                            MiniMap.Instance().ShowSafeZone();
                        } else {
                            safeLines[i].gameObject.SetActive(false);
                        }
                    }
                    // The safe zone is placed at the shrink target and keeps its own height; its
                    // radius is the target radius.
                    safeZoneTransform.position = new Vector3(nextPosition.x, safeZoneTransform.position.y, nextPosition.z);
                    if (activeLine != null) {
                        activeLine.SetRadius(nextRadius);
                    }
                    safeZoneCenter = safeZoneTransform.position;
                    safeZoneRadius = nextRadius;
                    MiniMap.Instance().UpdateSafeZone(safeZoneCenter, safeZoneRadius);
                }
            }
            // When a shrink finishes, every client hides the safe zone.
            if (interpolationParam == 1) {
                for (int i = 0; i < safeLines.Length; i++) {
                    safeLines[i].gameObject.SetActive(false);
                }
                    MiniMap.Instance().HideSafeZone();
                safeZoneActive = false;
            }
            
            // This should only happen once per shrink
            if (interpolationParam == 1 && photonView.isMine) {
                // Only the owner advances the stage. lastStage must be recorded before the
                // increment so the next shrink is seen as a new stage.
                lastStage = stage; // The wall has stopped, so let's prepare for the next one
                stage++;
                lastRadius = nextRadius;
                nextRadius = Radius(stage);
                float deltaRadius = lastRadius - nextRadius;
                lastPosition = nextPosition;
                nextPosition = lastPosition + Quaternion.Euler(0, Random.Range(0, 360), 0) * Vector3.forward * Random.Range(deltaRadius/4, deltaRadius);
                // Up to six NavMesh samples within 5 units, each at a new random offset. A hit
                // keeps the previous y. After the sixth miss the zone stays at lastPosition.
                for (int attempts = 0; attempts <= 5; attempts++) {
                    NavMeshHit hit;
                    if (NavMesh.SamplePosition(nextPosition, out hit, 5, NavMesh.AllAreas)) {
                        nextPosition = new Vector3(hit.position.x, lastPosition.y, hit.position.z);
                        break;
                    }
                    if (attempts == 5) {
                        nextPosition = lastPosition;
                        break;
                    }
                    nextPosition = lastPosition + Quaternion.Euler(0, Random.Range(0, 360), 0) * Vector3.forward * Random.Range(deltaRadius/4, deltaRadius);
                }
                // Resetting to 0 restarts the countdown. The lerp below then shows the finished
                // circle, because lastPosition and lastRadius now hold the old target.
                interpolationParam = 0;
                remainingTimeToStart = TimeToStart(stage);
                timeToShrink = TimeToShrink(stage);
                remainingTimeToShrink = timeToShrink;
                // Other clients get the new stage and target here; until it arrives they hold
                // interpolationParam at 1.
                photonView.RPC("SyncValues", PhotonTargets.OthersBuffered, interpolationParam, lastPosition, nextPosition, lastRadius, nextRadius, stage, remainingTimeToStart, timeToShrink, remainingTimeToShrink);
            }
            
            // The wall moves in a straight line between the two centers and its radius shrinks
            // linearly with the same parameter.
            transform.position = Vector3.Lerp(lastPosition, nextPosition, interpolationParam);
            xzScale = Mathf.Lerp(lastRadius, nextRadius, interpolationParam);
            // The x/z scale is the diameter; y is left unchanged.
            transform.localScale = new Vector3(xzScale * 2, transform.localScale.y, xzScale * 2);
            playZoneCenter = transform.position;
            playZoneRadius = xzScale;
            MiniMap.Instance().UpdatePlayWall(playZoneCenter, playZoneRadius);

            SetMaterialProperties(new Vector4(transform.position.x, 0, transform.position.z, 1), xzScale);
            if (xzScale > 0) {
                // Texture tiling grows with the radius: radius 44 gives 5 repeats. The guard skips
                // a zero scale.
                wallMaterial.SetTextureScale("_MainTex", new Vector2(5 * xzScale/44, 0.9f));
            }
            
        }

        // Kept for the change check on the next frame.
        lastInterpolationParam = interpolationParam;

        // This is the end of the interpolation update stuff
    }

    /// <summary>
    /// Overwrites all zone timing state with the owner's values. If the countdown is still running
    /// or the shrink length is 0, any safe zone shown locally is hidden.
    /// </summary>
    [PunRPC]
    protected void SyncValues(float interpolationParam, Vector3 lastPosition, Vector3 nextPosition, float lastRadius, float nextRadius, int stage, float remainingTimeToStart, float timeToShrink, float remainingTimeToShrink) {
        this.interpolationParam = interpolationParam;
        this.lastPosition = lastPosition;
        this.nextPosition = nextPosition;
        this.lastRadius = lastRadius;
        this.nextRadius = nextRadius;
        this.stage = stage;
        this.remainingTimeToStart = remainingTimeToStart;
        this.timeToShrink = timeToShrink;
        this.remainingTimeToShrink = remainingTimeToShrink;
        if (remainingTimeToStart > 0 || timeToShrink == 0) {
            for (int i = 0; i < safeLines.Length; i++) {
                safeLines[i].gameObject.SetActive(false);
            }
            MiniMap.Instance().HideSafeZone();
            safeZoneActive = false;
        }
    }

    // The following methods hold all per-stage values used by the zone
    // in one place so they can be easily edited
    float TimeToStart(int forStage) {
        // Non-empty server values replace the defaults, but the tutorial always uses its own list.
        // Stages past the end reuse the last entry, so default stage 7 waits 10 s.
        float[] times = ServerSideSettings.CurrentSettings().zoneStartTimes;
        if (times == null || times.Length == 0) {
            times = new float[]{90, 60, 45, 30, 25, 10}; // This is the default behavior
        }
        if (MatchManager.isInTutorial) {
            times = new float[]{1, 20, 10}; // If in a tutorial, tweak our values
        }
        if (forStage >= 0 && forStage < times.Length) {
            return times[forStage];
        } else {
            return times[times.Length - 1];
        }
    }

    float TimeToShrink(int forStage) {
        // Same lookup rules as TimeToStart; with the defaults, stage 4 and later shrink over 10 s.
        float[] times = ServerSideSettings.CurrentSettings().zoneShrinkTimes;
        if (times == null || times.Length == 0) {
            times = new float[]{30, 25, 20, 15, 10};
        }
        if (MatchManager.isInTutorial) {
            times = new float[]{22, 18, 12}; // If in a tutorial, tweak our values
        }
        if (forStage >= 0 && forStage < times.Length) {
            return times[forStage];
        } else {
            return times[times.Length - 1];
        }
    }

    float Radius(int forStage) {
        // The result is scaled by radiusMultiplier. The last default is 0, so with the defaults
        // the zone closes to a point at stage 7 and later.
        float[] radii = ServerSideSettings.CurrentSettings().zoneRadii;
        if (radii == null || radii.Length == 0) {
            radii = new float[]{120, 80, 60, 32, 12, 6, 3, 0};
        }
        if (MatchManager.isInTutorial) {
            // This array intentionally has less distance between each stage than the original array from the first statement
            radii = new float[]{50, 32, 12, 6, 3, 0}; // If in a tutorial, tweak our values
        }
        if (forStage >= 0 && forStage < radii.Length) {
            return (radii[forStage] * radiusMultiplier);
        } else {
            return (radii[radii.Length - 1] * radiusMultiplier);
        }
    }

    /// <summary>
    /// Shifted by the tutorial offset like the stage visuals; stages 6 and later all give 0.25.
    /// </summary>
    float SafeZoneTextureScale(int forStage) {
        if(MatchManager.isInTutorial) {
            forStage += visualTutorialCorrection;
        }
        switch(forStage) {
            case 0:
                return 12;
            case 1:
                return 8;
            case 2:
                return 6;
            case 3:
                return 3;
            case 4:
                return 1;
            case 5:
                return 0.5f;
            case 6:
                return 0.25f;
            default:
                return 0.25f;
        }
    }

    /// <summary>
    /// Resets shader globals to radius 0 with AR culling off.
    /// </summary>
    private void OnDestroy() {
        SetMaterialProperties(Vector3.zero, 0);
        SetMaterialArProperties(false, Vector3.zero, 1, true);
    }

    /// <summary>
    /// Sets the wall circle both globally for shaders and on PrefabFactory's skin materials, when
    /// that instance exists.
    /// </summary>
    void SetMaterialProperties(Vector4 center, float radius) {
        Shader.SetGlobalVector("_GlobalCenter", center);
        Shader.SetGlobalFloat("_GlobalRadius", radius);
        if (PrefabFactory.Instance() != null) {
            PrefabFactory.Instance().SetSkinMaterialProperties(center, radius);
        }
    }

    // Toggles visibility of distant skins. Viewing center and size are also updated.
    void SetMaterialArProperties(bool enable, Vector4 center, float size, bool force = false) {
        // Each shader value is written only when it changes, unless force is set; the cache is
        // updated either way.
        if (enable != lastArEnable || force) {
            Shader.SetGlobalInt("_GlobalArViewCulling", enable ? 1 : 0);
        }
        if (center != lastArCenter || force) {
            Shader.SetGlobalVector("_GlobalArViewCenter", center);
        }
        if (size != lastArSize || force) {
            Shader.SetGlobalFloat("_GlobalArViewSize", size);
        }
        lastArEnable = enable;
        lastArCenter = center;
        lastArSize = size;
    }

    // Returns true if a point is in the rotated square camera view area (or if ar not in effect).
	public bool ArCullTest(Vector3 point) {
        // Rotates the x/z offset by 45° and tests a square with half-width 9 * arViewSize.
        // Example: with size 1, offset (9,0,0) becomes about (6.36,0,-6.36), which is inside.
        if (!ArMode()) {
            return true;
        }
        Vector3 localPoint = new Vector3(point.x - arViewCenter.x, 0, point.z - arViewCenter.z);
        localPoint = Quaternion.Euler(0,45,0) * localPoint;
        return (Mathf.Abs(localPoint.x) < 9 * arViewSize && Mathf.Abs(localPoint.z) < 9 * arViewSize);
    }

    // User Spaces (Ar Mode) skin visibility culling update. Updates ar view size based on rendered camera distance from floor.
    public void UpdateArCulling(Vector3 playerPos, float viewSize, bool init = false) {
        // Outside AR mode, only an init call pushes the disabled state to the shader.
        if (!ArMode()) {
            if (init) {
                SetMaterialArProperties(false, playerPos, viewSize, true);
            }
            return;
        }
		// Only the target size is stored here; LateUpdate eases toward it, unless init snaps it at
		// once.
		arViewCenter = new Vector4(playerPos.x, playerPos.y, playerPos.z);
        arViewSizeTarget = viewSize;
        if (init) {
            arViewSize = arViewSizeTarget;
            SetMaterialArProperties(true, arViewCenter, arViewSize, true);
        }
    }

    void LateUpdate() {
        if (ArMode()) {
            // Eases toward the target by 5 * deltaTime per frame, about 8% at 60 fps.
            arViewSize = Mathf.Lerp(arViewSize, arViewSizeTarget, 5 * Time.deltaTime);
            SetMaterialArProperties(true, arViewCenter, arViewSize);
            UpdateArFrame(arViewCenter, arViewSize);
        }
    }

    void UpdateArFrame(Vector4 position, float size) {
        if (!ArMode()) {
            return;
        }
        if (arFrameTransform != null) {
            arFrameTransform.position = new Vector3(position.x, arFrameTransform.position.y, position.z);
            // 18 is twice the 9 half-width used by ArCullTest, so the frame matches the culled
            // square.
            arFrameTransform.localScale = new Vector3(size * 18, 1, size * 18);
            if (arPhysicalTransform != null) {
                arPhysicalTransform.position = arFrameTransform.position;
            }
        }
    }
}
