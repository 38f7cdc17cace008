using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shows rewarded videos and interstitials through Ogury and pays a finished video by the
/// RewardID it was shown for.
/// </summary>
public class AdController : MonoBehaviour {
	public enum RewardID {
		COINS_20,
		FREE_GEMS,
		POWER_UP
	}

	/// <summary>
	/// 1 once ads are removed; read from PlayerPrefs "noAds".
	/// </summary>
	public static int noAds;
	public static bool vidOffered;

	[SerializeField] Ogury ogury;
	[SerializeField] WatchAgainMenu watchAgainMenu;

	static AdController adController;
	RewardID pendingReward;

	void Awake() {
		DontDestroyOnLoad(gameObject);
		adController = this;
		noAds = PlayerPrefs.GetInt("noAds", 0);
	}

	public static AdController Instance() {
		return adController;
	}

	void OnEnable() {
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDisable() {
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	public bool IsRewardedVideoAvailable() {
		return ogury.RewardedAdAvailable();
	}

	/// <summary>
	/// The free-gems video waits out the cooldown that WatchAgainMenu sets through TorrinexTimer.
	/// </summary>
	public void ShowRewardedVideoAd(RewardID rewardID) {
		if (rewardID == RewardID.FREE_GEMS && !TorrinexTimer.Instance().RewardedAdsAvailable()) {
			SoundManager.PlaySound2D(GameSound.Menu_Error, 1f);
			return;
		}
		pendingReward = rewardID;
		ogury.ShowRewardedAd();
	}

	public void DoReward() {
		switch (pendingReward) {
			case RewardID.COINS_20:
				MenuCharacter.Instance().FinishedRewardedVideo();
				break;
			case RewardID.FREE_GEMS:
				watchAgainMenu.FinishedRewardedVideo();
				break;
			case RewardID.POWER_UP:
				PerkPrompt.Instance().RewardWithBonusGun();
				break;
		}
	}

	// A match map shows a popup ad, unless ads are removed, popup ads are off, or a video was
	// offered before this match.
	void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		if (!scene.name.StartsWith("battleMap")) {
			return;
		}
		if (noAds == 0 && !vidOffered && ServerSideSettings.CurrentSettings().UsePopupAds()) {
			ogury.ShowInterstitial();
		}
		vidOffered = false;
	}
}
