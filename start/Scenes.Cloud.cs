using UnityEngine;
using UnityEngine.UI;

namespace Start {
	// The start menu's cloud buttons: back up and restore the unlockables, and the leaderboards.
	public static partial class Scenes {
		static partial void BuildCloud(Transform canvas) {
			Transform content = menuRoots[MenuType.START];
			GameController gc = Object.FindObjectOfType<GameController>();
			Build.Button(content, "Backup", "Backup", gc.OnBackupUnlockablesPressed);
			Build.Button(content, "Restore", "Restore", gc.OnRestoreUnlockablesPressed);
			Button leaderboards = Build.Button(content, "Leaderboards", "Leaderboards", null);
			leaderboards.onClick.AddListener(leaderboards.gameObject.AddComponent<LeaderboardsButton>().OnClick);
		}
	}
}
