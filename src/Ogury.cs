/*
 * Wraps the Presage ad SDK for one rewarded opt-in video and one interstitial. Awake initializes
 * the SDK, creates both ads, attaches a callback object to each and starts loading them. The
 * callbacks mostly log. Each reloads its own ad when that ad closes, and the video callback grants
 * the reward through AdController. The public methods report whether an ad is loaded and show it
 * only when it is.
 */
using PresageLib;
using UnityEngine;

public class Ogury : MonoBehaviour
{
    // presage optin video
    private PresageOptinVideo presageOptinVideo;

    // presage optin video callback
    private class PresageOptinVideoImpl : PresageOptinVideo.PresageOptinVideoCallback
    {
        /// <summary>
        /// Kept so the callback can reload this same ad instance after it closes.
        /// </summary>
        private PresageOptinVideo presageOptinVideo;

        public PresageOptinVideoImpl (PresageOptinVideo presageOptinVideo)
        {
            this.presageOptinVideo = presageOptinVideo;
        }

        public void OnAdAvailable ()
        {
            Debug.Log ("[Ogury] optin video ad available");
        }

        public void OnAdClosed ()
        {
            Debug.Log ("[Ogury] optin video ad closed");
            // Starts loading the next video as soon as this one closes, so a later ShowRewardedAd
            // can find one ready.
            presageOptinVideo.Load ();
        }

        public void OnAdDisplayed ()
        {
            Debug.Log ("[Ogury] optin video ad displayed");
        }

        public void OnAdError (int code)
        {
            Debug.Log ("[Ogury] optin video error: " + code);
        }

        public void OnAdLoaded ()
        {
            Debug.Log ("[Ogury] optin video ad loaded, ready to be shown");
        }

        public void OnAdNotAvailable ()
        {
            Debug.Log ("[Ogury] optin video ad not available");
        }

        public void OnAdNotLoaded ()
        {
            Debug.Log ("[Ogury] optin video ad not loaded");
        }

        public void OnAdRewarded (PresageOptinVideo.RewardItem rewardItem)
        {
            Debug.Log ("[Ogury] optin video ad reward: " + rewardItem);
            // The reward is granted only on the SDK's reward event and never on close. A video
            // closed without this event grants nothing from this class.
            AdController.Instance ().DoReward ();
        }
    }

    // presage interstitial
    private PresageInterstitial presageInterstitial;

    // presage interstitial callback
    private class PresageInterstitialImpl : PresageInterstitial.PresageInterstitialCallback
    {
        /// <summary>
        /// Kept so the callback can reload this same interstitial after it closes.
        /// </summary>
        private PresageInterstitial presageInterstitial;

        public PresageInterstitialImpl (PresageInterstitial presageInterstitial)
        {
            this.presageInterstitial = presageInterstitial;
        }

        public void OnAdAvailable ()
        {
            Debug.Log ("interstitial available");
        }

        public void OnAdNotAvailable ()
        {
            Debug.Log ("no interstitial available");
        }

        public void OnAdLoaded ()
        {
            Debug.Log ("an interstitial is loaded, ready to be shown");
        }

        public void OnAdDisplayed ()
        {
            Debug.Log ("interstitial displayed");
        }

        public void OnAdClosed ()
        {
            Debug.Log ("interstitial closed");
            // Starts loading the next interstitial as soon as this one closes, so
            // InterstitialAvailable can become true again.
            presageInterstitial.Load ();
        }

        public void OnAdError (int code)
        {
            Debug.Log ("interstitial on error with code: " + code);
        }

        public void OnAdNotLoaded ()
        {
            Debug.Log ("no interstitial loaded");
        }
    }

    /// <summary>
    /// Each callback is set before its ad's first Load, so events from these first requests reach
    /// the logging handlers.
    /// </summary>
    private void Awake ()
    {
        // initialize presage with your presage site id
        Presage.Initialize ("PRESAGE_SITE_ID");

        // create your optin video with your api token
        presageOptinVideo = new PresageOptinVideo ("PRESAGE_API_TOKEN");

        // set its callback
        presageOptinVideo.SetPresageOptinVideoCallback (new PresageOptinVideoImpl (presageOptinVideo));

        // create your interstitial ad
        presageInterstitial = new PresageInterstitial ();

        // set callback
        presageInterstitial.SetPresageInterstitialCallback (new PresageInterstitialImpl (presageInterstitial));

        // load optin video
        presageOptinVideo.Load ();

        //load interstitial
        presageInterstitial.Load ();
    }

    public bool RewardedAdAvailable ()
    {
        return presageOptinVideo.IsLoaded ();
    }

    public void ShowRewardedAd ()
    {
        // When no video is loaded the call does nothing, so callers can check RewardedAdAvailable
        // first to know whether an ad will appear.
        if (presageOptinVideo.IsLoaded ())
        {
            presageOptinVideo.Show ();
        }
    }

    public bool InterstitialAvailable ()
    {
        return presageInterstitial.IsLoaded ();
    }

    public void ShowInterstitial ()
    {
        // As with the video, the interstitial is shown only if one is loaded; otherwise the call
        // does nothing.
        if (presageInterstitial.IsLoaded ())
        {
            presageInterstitial.Show ();
        }
    }
}
