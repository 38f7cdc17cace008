using GoogleARCore;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleARCoreInternal;

/// <summary>
/// Persists across scene loads and exposes itself through Instance(); a later Awake on another copy
/// replaces the stored instance.
/// </summary>
public class ArSupportWrapper : MonoBehaviour {

    // Configuration for ARCore's session (comes from the original ARCore package).
    [SerializeField] private ARCoreSessionConfig arCoreSessionConfig;

    // Managers for arkit (comes from the ArKit package).
     [SerializeField] private GameObject arKitManager;

    // Manager scene object for ARCore (comes from the original ARCore package).
    [SerializeField] private GameObject arCoreManager;

    // Singleton instance.
    private static ArSupportWrapper _instance;

    // Whether we've checked for ARCore support.
    private bool checkedArCoreSupport = false;

    // Whether ARCore is supported.
    private bool isArCoreSupported = false;

    // The button that activates ARCore.
    [SerializeField] private GameObject arModeButton;

    private bool didCacheSupportResult = false;

    private bool cachedSupportResult = false;


    private void Awake() {
        DontDestroyOnLoad(gameObject);
        _instance = this;
    }

    private void Start() {
        // The availability check is started in Start so LifecycleManager.Instance exists by the
        // time it is queried.
        var availabilityTask = LifecycleManager.Instance.CheckApkAvailability();

        StartCoroutine(CheckArCoreSupport(availabilityTask));
    }

    /// <summary>
    /// Runs once per launch and sets checkedArCoreSupport only after the check finishes, so
    /// ArIsSupported answers false until then.
    /// </summary>
    private IEnumerator CheckArCoreSupport(AsyncTask<ApkAvailabilityStatus> asyncCheckTask) {
        // Wait for ARCore to check if the device we're running on will support a session.
        yield return new WaitForSeconds(0.1f);
        yield return asyncCheckTask.WaitForCompletion();

        bool requestApkOnArMode = false;

        // Enable ARCore if the session will be supported.
        switch (asyncCheckTask.Result) {
            // Supported but missing or outdated: AR counts as supported, and the button is told to
            // ask for the APK when pressed.
            case ApkAvailabilityStatus.SupportedNotInstalled:   // fall through
            case ApkAvailabilityStatus.SupportedApkTooOld:
                isArCoreSupported = true;
                requestApkOnArMode = true;
                break;
            case ApkAvailabilityStatus.SupportedInstalled:
                isArCoreSupported = true;
                break;
            // Any other status, including unknown or unsupported, leaves AR off and the button
            // hidden.
            default:
                isArCoreSupported = false;
                break;
        }

        Debug.LogFormat("Torrinex: ApkAvailabilityStatus = {0}", asyncCheckTask.Result);

        if (isArCoreSupported) {
            Debug.LogFormat("Torrinex: Enabling AR button...");
            arModeButton.gameObject.SetActive(true);
            // The static flag is set only when supported; otherwise it keeps its previous value.
            ArModeButton.requestApkOnPress = requestApkOnArMode;
        }

        checkedArCoreSupport = true;
    }

    public static ArSupportWrapper Instance() {
        return _instance;
    }

    /// <summary>
    /// Caches only once the check has completed, so calls before completion return false without
    /// caching and a later call sees the real result.
    /// </summary>
    public bool ArIsSupported() {
        if (didCacheSupportResult) {
            return cachedSupportResult;
        }
        didCacheSupportResult = checkedArCoreSupport;
        cachedSupportResult = isArCoreSupported;

        return isArCoreSupported;
    }

    // Starts ARCore session if start is true, or kills it otherwise.
    public void StartSession(bool start) {
        if (start) {
            arCoreManager.SetActive(true);
        } else {
            arCoreManager.SetActive(false);
        }
    }

    public void StartSurfaceDetection() {
        // A fresh config with plane finding on; light estimation and framerate matching are copied
        // from the serialized config.
        ARCoreSessionConfig sessionConfig = ScriptableObject.CreateInstance<ARCoreSessionConfig>();
        sessionConfig.EnablePlaneFinding = true;
        sessionConfig.EnableLightEstimation = arCoreSessionConfig.EnableLightEstimation;
        sessionConfig.MatchCameraFramerate = arCoreSessionConfig.MatchCameraFramerate;

        Debug.LogFormat("Unity: LifeCycleManager Instance {0}",
                GoogleARCoreInternal.LifecycleManager.Instance == null ? "null" : "exists");

        Debug.LogFormat("Unity: LifeCycleManager NativeSession {0}",
                GoogleARCoreInternal.LifecycleManager.Instance == null ||
                GoogleARCoreInternal.LifecycleManager.Instance.NativeSession == null ? "null" : "exists");

        Debug.LogFormat("Unity: LifeCycleManager SessionApi {0}",
                GoogleARCoreInternal.LifecycleManager.Instance == null ||
                GoogleARCoreInternal.LifecycleManager.Instance.NativeSession == null ||
                GoogleARCoreInternal.LifecycleManager.Instance.NativeSession.SessionApi == null ? "null" : "exists");
        
        // Without a native session (not yet created, or turned off) there is nothing to configure.
        if (LifecycleManager.Instance != null && LifecycleManager.Instance.NativeSession != null) {
            LifecycleManager.Instance.NativeSession.SessionApi.SetConfiguration(sessionConfig);
        }
    }

    public void StopSurfaceDetection() {
        // Same as StartSurfaceDetection but with plane finding off.
        ARCoreSessionConfig sessionConfig = ScriptableObject.CreateInstance<ARCoreSessionConfig>();

        sessionConfig.EnablePlaneFinding = false;
        sessionConfig.EnableLightEstimation = arCoreSessionConfig.EnableLightEstimation;
        sessionConfig.MatchCameraFramerate = arCoreSessionConfig.MatchCameraFramerate;

        if (LifecycleManager.Instance != null && LifecycleManager.Instance.NativeSession != null) {
            LifecycleManager.Instance.NativeSession.SessionApi.SetConfiguration(sessionConfig);
        }
    }
}
