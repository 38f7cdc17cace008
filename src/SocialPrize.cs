/*
 * Each Open method opens its page with Application.OpenURL and at once unlocks the given wardrobe
 * entry, plays the fanfare sound and saves the game. Menu buttons reach the one SocialPrize
 * through Instance.
 */
using UnityEngine;

/// <summary>
/// Unlocks a social item once its page has been opened: like, follow, subscribe or rate.
/// </summary>
public class SocialPrize : MonoBehaviour {
	[SerializeField] string facebookUrl = "https://www.facebook.com/";
	[SerializeField] string twitterUrl = "https://twitter.com/";
	[SerializeField] string youtubeUrl = "https://www.youtube.com/";
	[SerializeField] string rateUsUrl = "https://play.google.com/store/apps/details?id=com.garsarel.bbhaw";

	static SocialPrize socialPrize;

	/// <summary>
	/// Awake overwrites the static reference, so Instance returns the last SocialPrize to wake, and
	/// null before any has woken.
	/// </summary>
	void Awake() {
		socialPrize = this;
	}

	public static SocialPrize Instance() {
		return socialPrize;
	}

	public void OpenFacebook(ClothingPanelEntry entry) {
		OpenAndUnlock(facebookUrl, entry);
	}

	public void OpenTwitter(ClothingPanelEntry entry) {
		OpenAndUnlock(twitterUrl, entry);
	}

	public void OpenYoutube(ClothingPanelEntry entry) {
		OpenAndUnlock(youtubeUrl, entry);
	}

	public void OpenRateUs(ClothingPanelEntry entry) {
		OpenAndUnlock(rateUsUrl, entry);
	}

	/// <summary>
	/// OpenURL returns nothing, so the unlock does not wait for the page to be seen; the entry
	/// unlocks as soon as the call is made.
	/// </summary>
	void OpenAndUnlock(string url, ClothingPanelEntry entry) {
		Application.OpenURL(url);
		entry.Unlock();
		SoundManager.PlaySound2D(GameSound.Menu_Tada, 1f);
		GameController.Save();
	}
}
