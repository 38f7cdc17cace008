/*
 * Toggles the game's AR mode from a UI button, swapping the on and off icons and starting or
 * stopping the AR session through ArSupportWrapper. When the static requestApkOnPress flag is set
 * and AR is off, a press first asks ARCore to install its APK, and a coroutine waits for the
 * result. On success it clears the flag and replays the press so the toggle happens; any other
 * result hides the button.
 */
using GoogleARCore;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ArModeButton : MonoBehaviour {
    [SerializeField] private Image iconOn;
    [SerializeField] private Image activeHighlight;
    [SerializeField] private Image iconOff;

    public static bool requestApkOnPress = false;
    private bool requestedApkInstallation;

    public void OnPressed() {
        //AR Core: get user to install AR Core from app store if it's not installed already
        if (!GameController.arMode && requestApkOnPress) {
            // The first request passes false. Every later one passes true, because the field is
            // set right after this call.
            AsyncTask<ApkInstallationStatus> install = GoogleARCore.Session.RequestApkInstallation(requestedApkInstallation);
            requestedApkInstallation = true;

            StartCoroutine(CheckArCoreInstallation(install));
        } else {
            GameController.arMode = !GameController.arMode;
            if (GameController.arMode) {
                iconOn.enabled = true;
                activeHighlight.enabled = true;
                iconOff.enabled = false;
            } else {
                iconOn.enabled = false;
                activeHighlight.enabled = false;
                iconOff.enabled = true;
            }
            ArSupportWrapper.Instance().StartSession(GameController.arMode);
            if (GameController.arMode) {
                // Runs only when AR is switched on, and needs a MenuSwitchButton on the same
                // GameObject.
                GetComponent<MenuSwitchButton>().OnClick();
            }
        }
    }

    private IEnumerator CheckArCoreInstallation(AsyncTask<ApkInstallationStatus> asyncTask) {
        // Success clears requestApkOnPress before calling OnPressed again, so the replayed press
        // takes the toggle branch instead of requesting installation again.
        yield return asyncTask.WaitForCompletion();
        if (asyncTask.Result == ApkInstallationStatus.Success) {
            requestApkOnPress = false;
            OnPressed();
        } else {
            // Any result other than Success, such as a declined install, deactivates this button's
            // GameObject.
            gameObject.SetActive(false);
        }
        Debug.LogFormat("Torrinex: ApkInstallationStatus = {0}", asyncTask.Result);
    }

}
