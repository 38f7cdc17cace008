using System;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Start {
	// Starts the game as the engine would: a fresh engine and stand-ins, the scenes registered, the first scene loaded.
	public static class Boot {
		// A new profile: an empty PlayerPrefs folder of its own (for tests).
		public static void Fresh() {
			string dir = Path.Combine(Path.GetTempPath(), "game-prefs-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("GAME_PREFS_DIR", dir);
			Begin();
		}

		// Starts (or starts again) with the PlayerPrefs folder that GAME_PREFS_DIR names.
		public static void Begin() {
			Engine.Reset();
			PhotonStandIn.Reset();
			PluginsStandIn.Reset();
			Scenes.Register();
			SceneManager.LoadScene("Main");
			Engine.Step();
		}
	}
}
