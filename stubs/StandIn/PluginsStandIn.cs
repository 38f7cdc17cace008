// Stand-in support: puts every plug-in stand-in's recorded state back to a fresh device, for a new run or test.
using System;
using Assets.SimpleAndroidNotifications;
using AppAdvisory.social;
using GoogleARCoreInternal;
using PresageLib;
using VoxelBusters.NativePlugins;

public static class PluginsStandIn {
	public static void Reset() {
		EasyTouch.Reset();
		LifecycleManager.Reset();
		UnityARCameraManager.instance = null;
		UniClipboard.board = new UniClipboard.ProgramBoard();
		AndroidDeepLink.url = Environment.GetEnvironmentVariable("GAME_DEEP_LINK");
		Sharing.shared.Clear();
		PresageOptinVideo.shown = PresageInterstitial.shown = 0;
		NotificationManager.scheduled.Clear();
		NotificationManager.cancelled = 0;
		Billing.Store.approveNext = false;
		LeaderboardManager.LEADERBOARDID = null;
		LeaderboardManager.LEADERBOARD_INIT_IS_INITIALIZED = false;
	}
}
