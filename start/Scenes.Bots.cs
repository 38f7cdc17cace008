using UnityEngine;
using UnityEngine.AI;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Start {
	// The bots of the battle maps: their wander loop, the "Prefabs/AIPlayer" prefab, and the team
	// parts of the HUD (teammate list, edge markers, kill feed, top player arrow, spectating).
	public static partial class Scenes {
		// A bot: the player's prefab as an AIPlayer, with a nav agent and its controller.
		static partial void RegisterPrefabsBots() {
			Engine.RegisterResource("Prefabs/AIPlayer", () => {
				GameObject go = PlayerPrefab(typeof(AIPlayer));
				go.AddComponent<NavMeshAgent>();
				Build.Set(go.GetComponent<AIPlayer>(), "aiController", go.AddComponent<AIController>());
				return go;
			});
		}

		static partial void BuildBots(GameObject arena) {
			if (arena == null) return;
			Arena a = arena.GetComponent<Arena>();
			// Eight wander nodes in a ring round the map's centre.
			AIWanderLoop loop = Build.Obj("AIWanderLoop", arena.transform, false).AddComponent<AIWanderLoop>();
			Transform[] nodes = new Transform[8];
			for (int i = 0; i < nodes.Length; ++i) {
				nodes[i] = Build.Obj("Node" + i, loop.transform).transform;
				nodes[i].gameObject.AddComponent<WanderNode>();
				float angle = i * Mathf.PI * 2 / nodes.Length;
				nodes[i].position = a.NormalizedPositionToWorldPosition(new Vector2(0.5f + 0.3f * Mathf.Cos(angle), 0.5f + 0.3f * Mathf.Sin(angle)));
			}
			loop.nodes = nodes;
			loop.gameObject.SetActive(true);
			Build.Set(a, "aiWanderLoop", loop);
			BuildTeamHud();
		}

		static void BuildTeamHud() {
			UIManager ui = Object.FindObjectOfType<UIManager>();
			if (ui == null) return;
			Transform hud = ui.GetComponentInChildren<Canvas>().transform;

			TeammateList list = Build.Obj("TeammateList", hud, false).AddComponent<TeammateList>();
			EdgeMarkerController edges = Build.Obj("EdgeMarkers", hud, false).AddComponent<EdgeMarkerController>();
			TeammateListEntry[] entries = new TeammateListEntry[4];
			EdgeMarker[] markers = new EdgeMarker[4];
			for (int i = 0; i < entries.Length; ++i) {
				// The row is its icon, so a row that TeammateList hides does not run until Populate shows it.
				Image icon = Build.Obj("Teammate" + i, list.transform).AddComponent<Image>();
				entries[i] = icon.gameObject.AddComponent<TeammateListEntry>();
				Build.Set(entries[i], "icon", icon);
				Build.Set(entries[i], "playerName", Build.Label(icon.transform, "Name", ""));
				Build.Set(entries[i], "number", Build.Label(icon.transform, "Number", (i + 1).ToString()).gameObject);
				GameObject skull = Build.Label(icon.transform, "Skull", "DEAD").gameObject;
				skull.SetActive(false);
				Build.Set(entries[i], "skullIcon", skull);
				Build.Set(entries[i], "spectatingIcon", Build.Obj("Spectating", icon.transform, false));
				GameObject marker = Build.Obj("Marker" + i, edges.transform, false);
				marker.AddComponent<Image>();
				markers[i] = marker.AddComponent<EdgeMarker>();
			}
			Build.Set(list, "entries", entries);
			Build.Set(edges, "markers", markers);
			list.gameObject.SetActive(true);
			edges.gameObject.SetActive(true);

			// The kill feed: "killer killed killee".
			DeathMessageQueue feed = Build.Obj("KillFeed", hud, false).AddComponent<DeathMessageQueue>();
			Build.Set(feed, "animator", AnimatorStates.Add(feed.gameObject, "DeathMessage_Idle", "On", "DeathMessage_On", 2f, null));
			Build.Set(feed, "killerText", Build.Label(feed.transform, "Killer", ""));
			Build.Set(feed, "killedText", Build.Label(feed.transform, "Killed", ""));
			Build.Set(feed, "killeeText", Build.Label(feed.transform, "Killee", ""));
			feed.gameObject.SetActive(true);
			Build.Set(ui, "deathMessageQueue", feed);

			PlayerIndicators indicators = Build.Obj("TopPlayerArrow", hud, false).AddComponent<PlayerIndicators>();
			Build.Set(indicators, "fadeGroup", indicators.gameObject.AddComponent<CanvasGroup>());
			Build.Set(indicators, "indicator", Build.Obj("Arrow", indicators.transform, false).AddComponent<RectTransform>());
			indicators.gameObject.SetActive(true);

			// Spectating after death: the followed teammate's name and the buttons that switch.
			GameObject spectate = Build.Obj("Spectate", hud, false);
			Build.Set(ui, "spectateGroup", spectate.AddComponent<CanvasGroup>());
			Build.Set(ui, "spectateText", Build.Label(spectate.transform, "Spectating", "Spectating"));
			Build.Set(ui, "spectateButtons", new[] {
				Build.Button(spectate.transform, "Prev", "<", ui.SpectatePrev).gameObject,
				Build.Button(spectate.transform, "Next", ">", ui.SpectateNext).gameObject });
		}
	}
}
