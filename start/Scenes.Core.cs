using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Start {
	// The first scene's core objects: the game controller, the localizer with its table, the cloud and
	// connection services, and the other objects that outlive the menus.
	public static partial class Scenes {
		// A data file shipped with the game (src/Data), copied beside the program.
		public static string Data(string name) {
			// Resolved against AppContext.BaseDirectory rather than the working directory, so the
			// file is found wherever the game is launched from. A missing file makes
			// File.ReadAllText throw.
			return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name));
		}

		static partial void BuildCore(Transform canvas) {
			GameObject loc = Build.Obj("Localizer", null, false);
			// FromJsonOverwrite fills the fields of a component that already exists, which is the
			// way JsonUtility can load into a MonoBehaviour.
			JsonUtility.FromJsonOverwrite(Data("Localizer.json"), loc.AddComponent<Localizer>());
			// Activated only after the table is loaded, so Awake and OnEnable see the loaded
			// values.
			loc.SetActive(true);

			GameObject db = Build.Obj("DynamoDBHTTP", null, false);
			DDBHelper.DynamoDBHTTP ddb = db.AddComponent<DDBHelper.DynamoDBHTTP>();
			// The DynamoDB server (dynalite on this machine, see README) when GAME_DYNAMODB_URL names it, with
			// the keys that GAME_DYNAMODB_KEY_ID and GAME_DYNAMODB_SECRET_KEY hold.
			string dbUrl = Environment.GetEnvironmentVariable("GAME_DYNAMODB_URL");
			// Unset or empty leaves the component's own endpoint and keys untouched.
			if (!string.IsNullOrEmpty(dbUrl)) {
				Build.Set(ddb, "endpointUri", dbUrl);
				Build.Set(ddb, "host", new Uri(dbUrl).Authority);
				// A variable that is not set gives null here.
				ddb.AWS_ACCESS_KEY_ID = Environment.GetEnvironmentVariable("GAME_DYNAMODB_KEY_ID");
				ddb.AWS_SECRET_ACCESS_KEY = Environment.GetEnvironmentVariable("GAME_DYNAMODB_SECRET_KEY");
			}
			db.SetActive(true);

			GameObject trophies = Build.Obj("TrophiesManager", null, false);
			// Eight ascending thresholds, one per trophy. The start menu builds eight trophy
			// labels and icons to match.
			Build.Set(trophies.AddComponent<TrophiesManager>(), "trophyScoreReq", new int[] { 100, 300, 600, 1000, 1500, 2500, 4000, 6000 });
			trophies.SetActive(true);

			Build.Obj("ColliderDictionaryManager", null, false).AddComponent<ColliderDictionaryManager>().gameObject.SetActive(true);
			Build.Obj("MenuArena", null, false).AddComponent<MenuArena>().gameObject.SetActive(true);
			Build.Obj("CaptureManager", null, false).AddComponent<CaptureManager>().gameObject.SetActive(true);
			Build.Obj("AudioListener", null, false).AddComponent<PersistentAudioListener>().gameObject.SetActive(true);

			GameObject overlay = Build.Obj("ConnectionOverlay", null, false);
			ConnectionOverlay co = overlay.AddComponent<ConnectionOverlay>();
			Transform oc = Build.Obj("Canvas", overlay.transform, false).transform;
			Build.Set(co, "canvas", oc.gameObject);
			GameObject connectivity = Build.Obj("ConnectivityPrompt", oc, false);
			Build.Label(connectivity.transform, "Message", "No connection to the game server.");
			Build.Set(co, "connectivityPrompt", connectivity);
			GameObject joinFail = Build.Obj("JoinFailPrompt", oc, false);
			Build.Set(co, "joinFailText", Build.Label(joinFail.transform, "Message", ""));
			Build.Button(joinFail.transform, "OK", "OK", () => ConnectionOverlay.Instance().HideAll());
			Build.Set(co, "joinFailPrompt", joinFail);
			GameObject connecting = Build.Obj("ConnectingPrompt", oc, false);
			Build.Label(connecting.transform, "Message", "Connecting...");
			Build.Set(co, "connectingPrompt", connecting);
			GameObject loading = Build.Obj("LoadingPrompt", oc, false);
			Build.Label(loading.transform, "Message", "Loading...");
			Build.Set(co, "loadingPrompt", loading);
			Build.Set(co, "failsafeButton", Build.Obj("FailsafeButton", overlay.transform, false));
			overlay.SetActive(true);

			GameObject gc = Build.Obj("GameController", null, false);
			GameController controller = gc.AddComponent<GameController>();
			Transform cc = Build.Obj("CloudCanvas", gc.transform).transform;
			GameObject prompt = Build.Obj("CloudPrompt", cc, false);
			Build.Set(controller, "cloudPromptText", Build.Label(prompt.transform, "Message", ""));
			Build.Button(prompt.transform, "Accept", "OK", controller.OnCloudPromptAccept);
			Build.Button(prompt.transform, "Cancel", "Cancel", controller.OnCloudPromptCancel);
			Build.Set(controller, "cloudPrompt", prompt);
			GameObject message = Build.Obj("CloudMessage", cc, false);
			Build.Set(controller, "cloudMessageText", Build.Label(message.transform, "Message", ""));
			// The message's OK closes it through the same handler as the prompt's Cancel.
			Build.Button(message.transform, "OK", "OK", controller.OnCloudPromptCancel);
			Build.Set(controller, "cloudMessage", message);
			gc.SetActive(true);
		}
	}
}
