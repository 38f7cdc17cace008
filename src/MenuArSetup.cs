/*
 * Guides the player through placing an AR play area. Opening resets a step machine. Each frame
 * AdvanceSetup moves it through scan, found, place, fail, done and complete, using timers and the
 * number of registered planes, and Update redraws the messages and buttons when the step changes.
 * During place and done, a raycast from the screen centre against detected planes puts a frame
 * object on the surface. Accept stores that frame's yaw for the game. Closing passes the frame
 * position on as the camera offset and hides the planes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuArSetup : Menu
{
    [SerializeField]
    Camera arSetupCamera_arKit;
    [SerializeField]
    Camera arSetupCamera_arCore;

    [SerializeField]
    GameObject planePrefab;

    [SerializeField]
    Transform arFrameTransform;

    [SerializeField]
    GameObject scanAreaMessage;
    [SerializeField]
    GameObject surfaceFoundMessage;
    [SerializeField]
    GameObject tapDragMessage;
    [SerializeField]
    GameObject failMessage;
    [SerializeField]
    GameObject completeMessage;

    [SerializeField]
    GameObject dismissButton;
    [SerializeField]
    GameObject acceptButton;

    [SerializeField]
    ArModeButton arModeButton;
    
    /// <summary>
    /// Set only when OpenMenu gets past the AR-support check; CloseMenu undoes camera, detection
    /// and plane state only when it is set.
    /// </summary>
    bool isOpen = false;

    float twistAngle = 0f;

    /// <summary>
    /// Time.time of the last open or failure dismissal; SCAN measures its 5 s minimum and 15 s
    /// limit from here.
    /// </summary>
    float openTime;

    /// <summary>
    /// COUNT is not a real step. As the previous step it forces a UI redraw. As the current step
    /// after COMPLETE it stops all transitions, because AdvanceSetup has no case for it.
    /// </summary>
    enum ArSetupStep
    {
        SCAN,
        FOUND,
        PLACE,
        FAIL,
        DONE,
        COMPLETE,
        COUNT
    }
    ArSetupStep setupStep = ArSetupStep.SCAN;
    ArSetupStep prevSetupStep = ArSetupStep.SCAN;

    /// <summary>
    /// Detected surfaces. SCAN, PLACE and FAIL decisions depend only on whether this list is empty.
    /// </summary>
    List<ArPlane> planes = new List<ArPlane>();
    static MenuArSetup _instance;

    bool isRotating;

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
    }

    public static MenuArSetup Instance()
    {
        return _instance;
    }
    public override void OpenMenu()
    {
        // Without AR support nothing opens: base.OpenMenu is not reached and isOpen stays false.
        if (!ArSupportWrapper.Instance().ArIsSupported()) return;

        // The frame stays hidden until a centre raycast hits a plane during placing.
        arFrameTransform.gameObject.SetActive(false);

        if (MenuArena.Instance() != null)
        {
            MenuArena.Instance().Hide();
        }

        JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.OFF);

        isOpen = true;
        arSetupCamera_arCore.gameObject.SetActive(true);
        foreach (var plane in planes)
        {
            plane.Show();
        }

        openTime = Time.time;

        setupStep = ArSetupStep.SCAN;
        // COUNT as the previous step makes the next AdvanceSetup report a change, so the first
        // Update draws the SCAN layout.
        prevSetupStep = ArSetupStep.COUNT;
        EnableTouch();

        base.OpenMenu();
    }

    public override void CloseMenu()
    {
        if (ArSupportWrapper.Instance().ArIsSupported())
        {
            if (isOpen)
            {
                // The placed frame position becomes the camera scaler's offset before the AR
                // camera is turned off.
                ArCoreCameraScaler.SetOffset(arFrameTransform.position);
                arSetupCamera_arCore.gameObject.SetActive(false);
                ArSupportWrapper.Instance().StopSurfaceDetection();
                foreach (var plane in planes)
                {
                    plane.Hide();
                }
            }

            isOpen = false;
        }
        // Runs even when AR is unsupported or the menu was never opened; removing a handler that
        // is not attached has no effect.
        DisableTouch();
        base.CloseMenu();
    }

    void OnPosition(Gesture g)
    {
    }

    void OnRotate(Gesture g)
    {
    }

    void OnRotateEnd(Gesture g)
    {
    }

    /// <summary>
    /// Each call adds one subscription per event; the DisableTouch in CloseMenu removes one again.
    /// </summary>
    void EnableTouch()
    {
        EasyTouch.On_TouchUp += OnPosition;
        EasyTouch.On_Swipe += OnRotate;
        EasyTouch.On_SwipeEnd += OnRotateEnd;
    }

    void DisableTouch()
    {
        EasyTouch.On_TouchUp -= OnPosition;
        EasyTouch.On_Swipe -= OnRotate;
        EasyTouch.On_SwipeEnd -= OnRotateEnd;
    }

    /// <summary>
    /// A plane already in the list is ignored, so each plane appears at most once.
    /// </summary>
    public void RegisterPlane(ArPlane plane)
    {
        if (!planes.Contains(plane))
        {
            planes.Add(plane);
        }
    }

    /// <summary>
    /// Removing an absent plane does nothing; if the list empties during PLACE, AdvanceSetup moves
    /// to FAIL.
    /// </summary>
    public void DeregisterPlane(ArPlane plane)
    {
        planes.Remove(plane);
    }

    /// <summary>
    /// foundTime starts the 2 s FOUND display; completeTime starts the 3 s COMPLETE display before
    /// the start menu opens.
    /// </summary>
    float foundTime;
    float completeTime;
	void Update()
	{
        // Messages and buttons are rewritten only on a frame where the step changed; on other
        // frames the UI is left as it is.
        if (AdvanceSetup())
        {
            switch (setupStep)
            {
                case ArSetupStep.SCAN:
                    completeMessage.SetActive(false);
                    scanAreaMessage.SetActive(true);
                    surfaceFoundMessage.SetActive(false);
                    tapDragMessage.SetActive(false);
                    failMessage.SetActive(false);

                    dismissButton.SetActive(true);
                    acceptButton.SetActive(false);
                    break;
                case ArSetupStep.FOUND:
                    completeMessage.SetActive(false);
                    scanAreaMessage.SetActive(false);
                    surfaceFoundMessage.SetActive(true);
                    tapDragMessage.SetActive(false);
                    failMessage.SetActive(false);

                    dismissButton.SetActive(true);
                    acceptButton.SetActive(false);
                    break;
                case ArSetupStep.PLACE:
                    completeMessage.SetActive(false);
                    scanAreaMessage.SetActive(false);
                    surfaceFoundMessage.SetActive(false);
                    tapDragMessage.SetActive(true);
                    failMessage.SetActive(false);

                    dismissButton.SetActive(true);
                    acceptButton.SetActive(false);
                    break;
                case ArSetupStep.FAIL:
                    completeMessage.SetActive(false);
                    scanAreaMessage.SetActive(false);
                    surfaceFoundMessage.SetActive(false);
                    tapDragMessage.SetActive(false);
                    failMessage.SetActive(true);

                    dismissButton.SetActive(true);
                    acceptButton.SetActive(false);
                    break;
                // DONE keeps the tap-drag hint and swaps dismiss for accept, since Accept only
                // acts in DONE.
                case ArSetupStep.DONE:
                    completeMessage.SetActive(false);
                    scanAreaMessage.SetActive(false);
                    surfaceFoundMessage.SetActive(false);
                    tapDragMessage.SetActive(true);
                    failMessage.SetActive(false);

                    dismissButton.SetActive(false);
                    acceptButton.SetActive(true);
                    break;
                // Both buttons are hidden; the return to the start menu happens on a timer in
                // AdvanceSetup.
                case ArSetupStep.COMPLETE:
                    completeMessage.SetActive(true);
                    scanAreaMessage.SetActive(false);
                    surfaceFoundMessage.SetActive(false);
                    tapDragMessage.SetActive(false);
                    failMessage.SetActive(false);

                    dismissButton.SetActive(false);
                    acceptButton.SetActive(false);
                    break;
            }
        }

        // Placement runs after the UI update, so a step set here is drawn on the next frame, when
        // AdvanceSetup reports the change.
        if (setupStep == ArSetupStep.PLACE)
        {
            GoogleARCore.TrackableHit hit;
            GoogleARCore.TrackableHitFlags raycastFilter =
                    GoogleARCore.TrackableHitFlags.PlaneWithinPolygon |
                    GoogleARCore.TrackableHitFlags.PlaneWithinBounds;
            // The ray goes through the screen centre, for example (540, 960) on a 1080x1920
            // screen, and hits inside a plane's polygon or bounds count.
            if (GoogleARCore.Frame.Raycast(Screen.width / 2f, Screen.height / 2f, raycastFilter, out hit))
            {
                arFrameTransform.gameObject.SetActive(true);
                arFrameTransform.position = hit.Pose.position;
                // Dropping the vertical part of the camera's forward keeps the frame upright and
                // turns it only about the vertical axis to match the camera heading.
                arFrameTransform.rotation = Quaternion.LookRotation(new Vector3(arSetupCamera_arCore.transform.forward.x, 0f, arSetupCamera_arCore.transform.forward.z), Vector3.up);
                setupStep = ArSetupStep.DONE;
            }
            else
            {
                arFrameTransform.gameObject.SetActive(false);
            }
        }
        else if (setupStep == ArSetupStep.DONE)
        {
            GoogleARCore.TrackableHit hit;
            GoogleARCore.TrackableHitFlags raycastFilter =
                    GoogleARCore.TrackableHitFlags.PlaneWithinPolygon |
                    GoogleARCore.TrackableHitFlags.PlaneWithinBounds;
            if (GoogleARCore.Frame.Raycast(Screen.width / 2f, Screen.height / 2f, raycastFilter, out hit))
            {
                arFrameTransform.gameObject.SetActive(true);
                arFrameTransform.position = hit.Pose.position;
                arFrameTransform.rotation = Quaternion.LookRotation(new Vector3(arSetupCamera_arCore.transform.forward.x, 0f, arSetupCamera_arCore.transform.forward.z), Vector3.up);
            }
            else
            {
                // Losing the hit drops back to PLACE, which brings back dismiss in place of accept
                // on the next frame.
                setupStep = ArSetupStep.PLACE;
                arFrameTransform.gameObject.SetActive(false);
            }
        }
        else if (setupStep != ArSetupStep.COMPLETE)
        {
            if (arFrameTransform.gameObject.activeSelf)
            {
                arFrameTransform.gameObject.SetActive(false);
            }
        }
	}

    /// <summary>
    /// Moves the step on by time and plane count, and returns whether the step differs from the one
    /// seen on the previous call.
    /// </summary>
    bool AdvanceSetup()
    {
        switch (setupStep)
        {
            case ArSetupStep.SCAN:
                // Scanning lasts at least 5 s even if planes appear sooner, and fails at 15 s with
                // none. Example: opened at t=10 with a plane at t=12, FOUND starts at t=15; with
                // no planes, FAIL comes at t=25.
                if (Time.time >= openTime + 5f && planes.Count > 0)
                {
                    setupStep = ArSetupStep.FOUND;
                    foundTime = Time.time;
                }
                else if (Time.time >= openTime + 15f)
                {
                    setupStep = ArSetupStep.FAIL;
                }
                break;
            case ArSetupStep.FOUND:
                // FOUND is shown for 2 s, then placing starts.
                if (Time.time >= foundTime + 2f)
                {
                    setupStep = ArSetupStep.PLACE;
                }
                break;
            case ArSetupStep.PLACE:
                if (planes.Count == 0)
                {
                    setupStep = ArSetupStep.FAIL;
                }
                else if (arFrameTransform.gameObject.activeSelf)
                {
                    setupStep = ArSetupStep.DONE;
                }
                break;
            case ArSetupStep.FAIL:
                // Failure clears by itself as soon as any plane is registered, without waiting for
                // a dismissal.
                if (planes.Count > 0)
                {
                    setupStep = ArSetupStep.FOUND;
                    foundTime = Time.time;
                }
                break;
            case ArSetupStep.DONE:
                // DONE is left only through Accept or a lost raycast in Update.
                break;
            case ArSetupStep.COMPLETE:
                // After 3 s of the completion message the start menu opens, and COUNT then stops
                // the machine.
                if (Time.time >= completeTime + 3f)
                {
                    MenusManager.Instance().OpenMenu(MenuType.START);
                    setupStep = ArSetupStep.COUNT;
                }
                break;
        }

        // The step is compared with the one of the last call, so a change made since (by Update or
        // Accept) is reported too, and COUNT set as the previous step is reported exactly once.
        bool changed = prevSetupStep != setupStep;
        prevSetupStep = setupStep;
        return changed;
    }

    public void RepopulateArFrame()
    {
    }

    IEnumerator WaitThenChangeLayer(Body b)
    {
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Returns to the start menu and, if AR mode is on, calls the AR mode button's press handler.
    /// </summary>
    public void Cancel()
    {
        MenusManager.Instance().OpenMenu(MenuType.START);

        if (GameController.arMode)
        {
            arModeButton.OnPressed();
        }
    }

    /// <summary>
    /// Restarts scanning with a fresh 5 s / 15 s window; COUNT as the previous step forces the SCAN
    /// layout to be redrawn.
    /// </summary>
    public void DismissFailureMessage()
    {
        openTime = Time.time;
        setupStep = ArSetupStep.SCAN;
        prevSetupStep = ArSetupStep.COUNT;
    }

    /// <summary>
    /// A press in any step other than DONE is ignored. The stored twist is the frame's yaw in
    /// degrees, in the 0–360 range that eulerAngles gives.
    /// </summary>
    public void Accept()
    {
        if (setupStep == ArSetupStep.DONE)
        {
            GameController.arTwistAngle = arFrameTransform.transform.rotation.eulerAngles.y;
            completeTime = Time.time;
            setupStep = ArSetupStep.COMPLETE;
        }
    }
}
