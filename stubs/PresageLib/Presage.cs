// Stand-in for Ogury's Presage ads: an ad loads at once, and shown it plays through (the video reports its reward) and closes.
namespace PresageLib {
	public static class Presage {
		/// <summary>
		/// The site id is ignored and nothing is set up.
		/// </summary>
		public static void Initialize(string siteId) {
		}
	}

	public class PresageOptinVideo {
		public interface PresageOptinVideoCallback {
			void OnAdAvailable();
			void OnAdClosed();
			void OnAdDisplayed();
			void OnAdError(int code);
			void OnAdLoaded();
			void OnAdNotAvailable();
			void OnAdNotLoaded();
			void OnAdRewarded(RewardItem rewardItem);
		}

		public class RewardItem {
			public override string ToString() {
				return "reward";
			}
		}

		public static int shown;
		PresageOptinVideoCallback callback;
		bool loaded;

		/// <summary>
		/// The API token is ignored.
		/// </summary>
		public PresageOptinVideo(string apiToken) {
		}

		public void SetPresageOptinVideoCallback(PresageOptinVideoCallback cb) {
			callback = cb;
		}

		public void Load() {
			loaded = true;
			callback.OnAdAvailable();
			callback.OnAdLoaded();
		}

		public bool IsLoaded() {
			return loaded;
		}

		public void Show() {
			loaded = false;
			shown++;
			callback.OnAdDisplayed();
			callback.OnAdRewarded(new RewardItem());
			callback.OnAdClosed();
		}
	}

	public class PresageInterstitial {
		public interface PresageInterstitialCallback {
			void OnAdAvailable();
			void OnAdNotAvailable();
			void OnAdLoaded();
			void OnAdDisplayed();
			void OnAdClosed();
			void OnAdError(int code);
			void OnAdNotLoaded();
		}

		public static int shown;
		PresageInterstitialCallback callback;
		bool loaded;

		public void SetPresageInterstitialCallback(PresageInterstitialCallback cb) {
			callback = cb;
		}

		public void Load() {
			loaded = true;
			callback.OnAdAvailable();
			callback.OnAdLoaded();
		}

		public bool IsLoaded() {
			return loaded;
		}

		public void Show() {
			loaded = false;
			shown++;
			callback.OnAdDisplayed();
			callback.OnAdClosed();
		}
	}
}
