// Stand-in for AppAdvisory's leaderboard: opens the platform's board through Social (which records it).
using UnityEngine;

namespace AppAdvisory.social {
	public static class LeaderboardManager {
		public static string LEADERBOARDID;
		public static bool LEADERBOARD_INIT_IS_INITIALIZED;

		public static void Init() {
		}

		public static void ShowLeaderboardUI() {
			Social.ShowLeaderboardUI();
		}
	}
}
