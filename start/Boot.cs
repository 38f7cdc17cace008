using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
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
			ResetStatics();
			SceneManager.LoadScene("Main");
			Engine.Step();
		}

		// A new start of the program: the game's static fields as they were at the first start.
		static List<(FieldInfo field, object value)> statics;

		static void ResetStatics() {
			if (statics == null) {
				statics = new List<(FieldInfo, object)>();
				foreach (Type t in typeof(GameController).Assembly.GetTypes()) {
					if (t.IsGenericTypeDefinition) continue;
					RuntimeHelpers.RunClassConstructor(t.TypeHandle);
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (!f.IsLiteral && !f.IsInitOnly) statics.Add((f, f.GetValue(null)));
					}
				}
				return;
			}
			foreach ((FieldInfo f, object v) in statics) {
				object value = v;
				if (v is Array a) value = a.Clone();
				else if (v is ICollection && !(v is string)) value = Activator.CreateInstance(v.GetType(), v);
				f.SetValue(null, value);
			}
		}
	}
}
