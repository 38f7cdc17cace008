using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GoogleARCore;
using GoogleARCore.HelloAR;

/// <summary>
/// Adds a visualizer for each newly tracked plane and leaves AR mode when the session reports an
/// error.
/// </summary>
public class ARCoreController : MonoBehaviour {
    [SerializeField]
    private GameObject TrackedPlanePrefab;
    [SerializeField]
    private MenuSwitchButton quitButton;
    private bool m_IsQuitting = false;

    private List<TrackedPlane> m_NewPlanes = new List<TrackedPlane>();
    private List<TrackedPlane> m_AllPlanes = new List<TrackedPlane>();

    private float enabledTime;

    private void OnEnable() {
        enabledTime = Time.time;
        m_IsQuitting = false;
    }

    /// <summary>
    /// The Unity Update() method.
    /// </summary>
    public void Update() {
        // Connection errors are checked only after 1 s has passed since enabling.
        if (Time.time > enabledTime + 1) {
            _QuitOnConnectionErrors();
        }
        // Check that motion tracking is tracking.
        if (Session.Status != SessionStatus.Tracking) {
            // While not tracking, the screen may sleep after 15 s, and planes are not queried.
            Screen.sleepTimeout = 15;
            Debug.LogErrorFormat("Session status is {0}", Session.Status);
            return;
        } else {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        // Iterate over planes found in this frame and instantiate corresponding GameObjects to
        // visualize them.
        Session.GetTrackables(m_NewPlanes, TrackableQueryFilter.New);
        // The New filter returns only planes first found this frame, so each plane gets exactly
        // one visualizer.
        for (int i = 0; i < m_NewPlanes.Count; i++) {
            // Instantiate a plane visualization prefab and set it to track the new plane. The
            // transform is set to the origin with an identity rotation since the mesh for our
            // prefab is updated in Unity World coordinates.
            GameObject planeObject = Instantiate(TrackedPlanePrefab, Vector3.zero, Quaternion.identity,
                transform);
            planeObject.GetComponent<TrackedPlaneVisualizer>().Initialize(m_NewPlanes[i]);
        }


    }

    /// <summary>
    /// Quit the application if there was a connection error for the ARCore session.
    /// </summary>
    private void _QuitOnConnectionErrors() {
        // This keeps DoQuit from being scheduled more than once.
        if (m_IsQuitting) {
            return;
        }

        // Quit if ARCore was unable to connect and give Unity some time for the toast to appear.
        if (Session.Status == SessionStatus.ErrorPermissionNotGranted) {
            _ShowAndroidToastMessage("Camera permission is needed to run this application.");
            m_IsQuitting = true;
            // The 0.5 s delay lets the toast appear before AR mode is left.
            Invoke("DoQuit", 0.5f);
        } else if (Session.Status.IsError()) {
            _ShowAndroidToastMessage("ARCore encountered a problem connecting.  Please start the app again.");
            m_IsQuitting = true;
            Invoke("DoQuit", 0.5f);
        }
    }
    /// <summary>
    /// This leaves AR mode rather than the app: it clears arMode, triggers the quit button and
    /// stops the session.
    /// </summary>
    private void DoQuit() {
        GameController.arMode = false;
        quitButton.OnClick();
        ArSupportWrapper.Instance().StartSession(start:false);
    }
    /// <summary>
    /// Show an Android toast message.
    /// </summary>
    /// <param name="message">Message string to show in the toast.</param>
    private void _ShowAndroidToastMessage(string message) {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        if (unityActivity != null) {
            AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
            // Android toasts must be created on the UI thread.
            unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
                // 0 is Toast.LENGTH_SHORT.
                AndroidJavaObject toastObject = toastClass.CallStatic<AndroidJavaObject>("makeText", unityActivity,
                    message, 0);
                toastObject.Call("show");
            }));
        }
    }
}
