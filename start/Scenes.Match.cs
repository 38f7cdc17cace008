/*
 * Builds the battle scene and the prefabs its players use in code, filling each component's fields
 * by name through Build.Set. RegisterPrefabsMatch registers a builder function per resource name.
 * The player builder loads the tracer, and the tracer builder loads the impact, so all those names
 * need to be registered before a player is built. BuildBattleMap makes the arena and the match
 * manager as Photon scene objects with fixed view ids. BuildMap then lays out the floor, blocks,
 * spawn ring, wall, cameras and HUD, and records the arena in the shared Scenes.arena field.
 * BuildResults reads the shared menuRoots table, so the menus have to be built before it runs.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Start {
	// Battle maps and the match prefabs, in their plainest working form: a flat 200 x 200 floor with a
	// few blocks (layer 10), spawn points, the play area wall, the HUD and the cameras.
	public static partial class Scenes {
		static partial void RegisterPrefabsMatch() {
			Engine.RegisterResource("Prefabs/Player", () => PlayerPrefab(typeof(NetworkedPlayer)));
			Engine.RegisterResource("Prefabs/BulletTracer", TracerPrefab);
			Engine.RegisterResource("Prefabs/Impact", () => {
				GameObject impact = Build.Obj("Impact", null);
				impact.AddComponent<ImpactEffect>();
				return impact;
			});
			// Each of the four types gets a path built from the enum's name; for example,
			// Gun.Type.SMG is registered as Prefabs/Guns/SMG.
			foreach (Gun.Type type in new[] { Gun.Type.PISTOL, Gun.Type.SMG, Gun.Type.SHOTGUN, Gun.Type.RIFLE }) {
				// The lambda captures this per-iteration copy, so each registered builder makes
				// the type it was registered for.
				Gun.Type gunType = type;
				Engine.RegisterResource("Prefabs/Guns/" + gunType, () => GunPrefab(gunType));
			}
		}

		// A player of the given NetworkedPlayer type: a capsule on the Players layer, its model (with the
		// health bar) and its gun's FireEffect. The bots' prefab is made from it too.
		static GameObject PlayerPrefab(System.Type type) {
			GameObject go = Build.Obj(type.Name, null);
			go.layer = LayerMask.NameToLayer("Players");
			go.AddComponent<PhotonView>();
			CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
			// With its center at y 1 and a height of 2, the capsule spans y 0 to 2 above the
			// object's origin, and its radius of 0.5 gives it a 1-unit width.
			capsule.center = Vector3.up;
			capsule.height = 2;
			capsule.radius = 0.5f;
			Transform model = Build.Obj("model", go.transform).transform;
			GameObject bar = Build.Obj("HealthBar", go.transform);
			bar.transform.localPosition = Vector3.up * 2.5f;
			HealthBar healthBar = bar.AddComponent<HealthBar>();
			// The fill Image sits on the bar object itself, and the number label is its child.
			Build.Set(healthBar, "fill", bar.AddComponent<Image>());
			Build.Set(healthBar, "numberText", Build.Label(bar.transform, "Number", ""));
			GameObject fire = Build.Obj("FireEffect", go.transform);
			fire.transform.localPosition = Vector3.up * 1.2f;
			FireEffect fireEffect = fire.AddComponent<FireEffect>();
			// Loading the tracer runs its builder, which in turn loads the impact prefab. If the
			// tracer cannot be loaded, GetComponent is called on null and the build throws.
			Build.Set(fireEffect, "tracer_standard", ((GameObject)Resources.Load("Prefabs/BulletTracer")).GetComponent<BulletTracer>());
			// type must be NetworkedPlayer or a subtype: AddComponent returns a plain Component,
			// and the cast throws for anything else. The player is added after the FireEffect
			// exists, so the two can be wired to each other on the next lines.
			NetworkedPlayer player = (NetworkedPlayer)go.AddComponent(type);
			Build.Set(fireEffect, "shooter", player);
			player.fireEffect = fireEffect;
			Build.Set(player, "model", model);
			return go;
		}

		static GameObject TracerPrefab() {
			GameObject go = Build.Obj("BulletTracer", null);
			BulletTracer tracer = go.AddComponent<BulletTracer>();
			GameObject basic = Build.Obj("basic", go.transform);
			Build.Set(tracer, "basicEffect", basic);
			Build.Set(tracer, "rangeEndEffect", Build.Obj("rangeEnd", go.transform));
			Build.Set(tracer, "trailRenderer", basic.AddComponent<TrailRenderer>());
			Build.Set(tracer, "animator", go.AddComponent<Animator>());
			Build.Set(tracer, "speed", 80f);
			// Because << binds tighter than |, this reads 1 | (1 << 10) | (1 << Players). It sets
			// bit 0 (the floor's layer), bit 10 (the blocks' layer) and the Players bit.
			Build.Set(tracer, "layerMask", (LayerMask)(1 | 1 << 10 | 1 << LayerMask.NameToLayer("Players")));
			Build.Set(tracer, "destroyEffect", (GameObject)Resources.Load("Prefabs/Impact"));
			return go;
		}

		static GameObject GunPrefab(Gun.Type type) {
			GameObject go = Build.Obj("Gun " + type, null);
			Gun gun = go.AddComponent<Gun>();
			Build.Set(gun, "muzzleFlash", Build.Obj("muzzle", go.transform).AddComponent<ParticleSystem>());
			// An empty array rather than null: the gun starts with no default attachments.
			Build.Set(gun, "defaultAttachments", new GunAttachment[0]);
			GameObject attack = Build.Obj("attack", go.transform);
			// The attack point sits half a unit ahead of the gun's origin along its local forward
			// axis.
			attack.transform.localPosition = Vector3.forward * 0.5f;
			attack.AddComponent<AttackTransform>();
			return go;
		}

		/// <summary>
		/// The collider keeps its default zero center, so position is the middle of the box.
		/// </summary>
		static GameObject Block(Transform parent, string name, Vector3 position, Vector3 size, int layer) {
			GameObject go = Build.Obj(name, parent);
			go.layer = layer;
			go.transform.position = position;
			go.AddComponent<BoxCollider>().size = size;
			return go;
		}

		// A scene object with its own PhotonView id (900 up, clear of the ids PUN hands out).
		static T Scene<T>(string name, int viewId) where T : Component {
			// The object is made with the false flag, and this method never switches it on. Each
			// caller does that once the object is wired: MatchManager right away, PlayAreaWall and
			// Arena near the end of BuildMap, and HUD at the end of BuildHud.
			GameObject go = Build.Obj(name, null, false);
			// The id is set before T is added. The ids in use are 901 (Arena), 902 (PlayAreaWall),
			// 903 (MatchManager) and 904 (HUD); a new scene object needs one outside that list.
			go.AddComponent<PhotonView>().viewID = viewId;
			return go.AddComponent<T>();
		}

		static partial void BuildBattleMap(int n) {
			// The map is built first, so the match manager is switched on only once the arena,
			// wall and HUD exist.
			BuildMap(Scene<Arena>("Arena", 901), n);
			Scene<MatchManager>("MatchManager", 903).gameObject.SetActive(true);
		}

		// The map without its match manager (the tutorial has its own): n picks the blocks.
		static void BuildMap(Arena arena, int n) {
			GameObject arenaGo = arena.gameObject;
			// origin, right and forward mark three corners of the floor, at (-100,-100),
			// (100,-100) and (-100,100) in x and z, so they span the full 200-unit width and
			// depth.
			Transform origin = Build.Obj("origin", arenaGo.transform).transform;
			origin.position = new Vector3(-100, 0, -100);
			Transform right = Build.Obj("right", arenaGo.transform).transform;
			right.position = new Vector3(100, 0, -100);
			Transform forward = Build.Obj("forward", arenaGo.transform).transform;
			forward.position = new Vector3(-100, 0, 100);
			Build.Set(arena, "origin", origin);
			Build.Set(arena, "right", right);
			Build.Set(arena, "forward", forward);
			arena.lootAreas = new LootArea[0];
			// The floor is 1 unit thick and centered at y -0.5, so its top is at y 0.
			Block(arenaGo.transform, "Floor", Vector3.down * 0.5f, new Vector3(200, 1, 200), 0);
			// Each map has its own few blocks, and spawn points on a ring around the middle.
			for (int i = 0; i < 4 + n; i++) {
				// Worked example: n = 0 gives 4 blocks 90° apart at radius 20, and n = 1 gives 5
				// blocks 72° apart at radius 30. The +1 in height centers each 2-high block so
				// that it rests on the floor's top.
				float angle = i * 360f / (4 + n);
				Block(arenaGo.transform, "Block" + i, Quaternion.Euler(0, angle, 0) * Vector3.forward * (20 + 10 * n) + Vector3.up, new Vector3(4, 2, 4), 10);
			}
			for (int i = 0; i < 8; i++) {
				GameObject spawn = Build.Obj("SpawnPoint" + i, arenaGo.transform);
				// The eight points are 45° apart starting at 22.5° (22.5°, 67.5° … 337.5°), all 60
				// units from the middle at floor level.
				spawn.transform.position = Quaternion.Euler(0, i * 45f + 22.5f, 0) * Vector3.forward * 60;
				spawn.AddComponent<SpawnPoint>();
			}
			PlayAreaWall wall = Scene<PlayAreaWall>("PlayAreaWall", 902);
			GameObject stage = Build.Obj("stage", wall.transform);
			Build.Set(wall, "stages", new[] { stage });
			GameObject line = Build.Obj("SafeAreaLine", wall.transform);
			Build.Obj("line", line.transform).AddComponent<LineRenderer>();
			// The SafeAreaLine goes on the line object, while its LineRenderer sits on the child
			// named line.
			Build.Set(wall, "safeLines", new[] { line.AddComponent<SafeAreaLine>() });
			Build.Set(wall, "safeZoneTransform", Build.Obj("SafeZone", null).transform);

			Build.Obj("Colliders", null).AddComponent<ColliderDictionaryManager>();

			// The rig stays off until the last step of BuildMap. The camera inside it is switched
			// on earlier, but only becomes active when the rig does.
			GameObject rig = Build.Obj("CameraRig", null, false);
			rig.AddComponent<FollowPlayer>();
			GameObject cam = Build.Obj("Main Camera", rig.transform, false);
			// The MainCamera tag makes this the camera that Camera.main returns. It is pitched 57°
			// down below its rig.
			cam.tag = "MainCamera";
			cam.transform.localRotation = Quaternion.Euler(57, 0, 0);
			cam.AddComponent<Camera>();
			cam.AddComponent<GameCamera>();
			cam.SetActive(true);
			GameObject capture = Build.Obj("KillCapture", null);
			Build.Obj("Camera", capture.transform, false).AddComponent<Camera>().gameObject.AddComponent<KillCaptureCamera>().gameObject.SetActive(true);
			GameObject uiCam = Build.Obj("UICamera", null);
			uiCam.tag = "UICamera";
			Camera uiCamera = Build.Obj("Camera", uiCam.transform).AddComponent<Camera>();

			// The HUD is built while the arena is still off. The arena, the wall and the camera
			// rig are switched on only after it, with the rig last.
			BuildHud(uiCamera);
			arenaGo.SetActive(true);
			Scenes.arena = arenaGo;
			wall.gameObject.SetActive(true);
			rig.SetActive(true);
		}

		// The HUD: the start panel with the countdown and the spawn map; the gameplay group with the
		// players left, messages, the minimap and the leave button; the sticks beside it (a prompt hides
		// the group); the screen cover. The slots, the kill feed and spectating come with the loot and the bots.
		static void BuildHud(Camera uiCamera) {
			// The HUD is scene object 904, and its canvas renders through the UI camera that
			// BuildMap passes in.
			UIManager ui = Scene<UIManager>("HUD", 904);
			Transform hud = ui.transform;
			Canvas canvas = Build.Obj("Canvas", hud).AddComponent<Canvas>();
			canvas.worldCamera = uiCamera;
			Transform c = canvas.transform;

			GameObject startPanel = Build.Obj("StartPanel", c);
			Build.Set(ui, "startPanel", startPanel);
			Build.Set(ui, "startProgressBar", Build.Obj("Progress", startPanel.transform).AddComponent<Image>());
			// A linear curve from (0,0) to (1,1) leaves progress unchanged; for example, 0.25 maps
			// to 0.25.
			Build.Set(ui, "progressCurve", AnimationCurve.Linear(0, 0, 1, 1));
			Build.Set(ui, "onlineLoadingMessage", Build.Obj("OnlineLoading", startPanel.transform));
			Build.Set(ui, "offlineLoadingMessage", Build.Obj("OfflineLoading", startPanel.transform));
			GameObject spawnMap = Build.Obj("SpawnMap", startPanel.transform, false);
			SpawnSelector spawnSelector = spawnMap.AddComponent<SpawnSelector>();
			Build.Set(spawnSelector, "map", spawnMap.AddComponent<RectTransform>());
			Build.Set(spawnSelector, "mainMarker", Marker(spawnMap.transform, "Me"));
			// The spawn map has one marker for this player and four for teammates, each an Image
			// with an empty Name label.
			Build.Set(spawnSelector, "markers", new[] { Marker(spawnMap.transform, "Mate1"), Marker(spawnMap.transform, "Mate2"), Marker(spawnMap.transform, "Mate3"), Marker(spawnMap.transform, "Mate4") });
			spawnMap.SetActive(true);

			GameObject gameplay = Build.Obj("Gameplay", c);
			Build.Set(ui, "gameplayUI", gameplay);
			Build.Set(ui, "gameplayGroup", gameplay.AddComponent<CanvasGroup>());
			Build.Set(ui, "playerCountRemaining", Build.Label(gameplay.transform, "PlayersLeft", ""));
			MessageQueue messages = Build.Obj("Messages", gameplay.transform).AddComponent<MessageQueue>();
			Build.Set(messages, "messageText", Build.Label(messages.transform, "Message", ""));
			Build.Set(ui, "messageQueue", messages);
			// The Leave button calls the UIManager's EndGameButtonClicked on this HUD.
			Build.Button(gameplay.transform, "Leave", "Leave", ui.EndGameButtonClicked);

			GameObject miniMapGo = Build.Obj("MiniMap", gameplay.transform, false);
			MiniMap miniMap = miniMapGo.AddComponent<MiniMap>();
			Build.Set(miniMap, "map", miniMapGo.AddComponent<RectTransform>());
			Build.Set(miniMap, "playerMarker", Build.Obj("Player", miniMapGo.transform).AddComponent<RectTransform>());
			Build.Set(miniMap, "safeZone", Build.Obj("SafeZone", miniMapGo.transform).AddComponent<RectTransform>());
			Build.Set(miniMap, "playWall", Build.Obj("Wall", miniMapGo.transform).AddComponent<RectTransform>());
			Build.Set(miniMap, "teammateMarkers", new RectTransform[0]);
			GameObject time = Build.Obj("Time", miniMapGo.transform);
			Build.Set(miniMap, "timeObject", time);
			Build.Set(miniMap, "timeText", Build.Label(time.transform, "Text", ""));
			miniMapGo.SetActive(true);

			GameObject sticks = Build.Obj("Sticks", c, false);
			InputManager2 input = sticks.AddComponent<InputManager2>();
			// Each string is both the InputManager2 field's name and the child's name; for
			// example, leftOrigin becomes a child named leftOrigin holding an Image.
			foreach (string field in new[] { "leftThumbImage", "leftOrigin", "rightThumbImage", "rightOrigin" }) {
				Build.Set(input, field, Build.Obj(field, sticks.transform).AddComponent<Image>());
			}
			Build.Set(input, "uiCanvas", canvas);
			sticks.SetActive(true);

			GameObject cover = Build.Obj("Cover", c, false);
			Build.Set(ui, "screenCover", cover.AddComponent<CanvasGroup>());
			// The teammate colors are cyan, yellow, magenta and green, in that order.
			Build.Set(ui, "teammateIconColors", new[] { Color.cyan, Color.yellow, Color.magenta, Color.green });
			hud.gameObject.SetActive(true);
		}

		// The match-over menu's content: the place, the results that its opening animation shows (the
		// kills, coins and XP) and the buttons home and to play again.
		static partial void BuildResults() {
			// This is the Content transform that NewMenu stored, and its parent is the
			// MenuMatchOverMP object, so BuildMenus must have run before this.
			Transform content = menuRoots[MenuType.MP_MATCH_OVER];
			MenuMatchOverMP menu = content.parent.GetComponent<MenuMatchOverMP>();
			Build.Set(menu, "placeText", Build.Label(content, "Place", ""));
			Transform results = Build.Obj("Results", content, false).transform;
			Build.Set(menu, "resultsPanel", results.gameObject);
			Build.Set(menu, "killsText", Build.Label(results, "Kills", ""));
			Build.Set(menu, "coinsText", Build.Label(results, "Coins", ""));
			Build.Set(menu, "xpText", Build.Label(results, "XP", ""));
			// The shim holds DoResults, which the opening animation calls a second after the
			// content is enabled.
			DoResultsShim shim = content.gameObject.AddComponent<DoResultsShim>();
			Build.Set(shim, "menu", menu);
			content.gameObject.AddComponent<OpeningAnimation>().whenDone = shim.DoResults;
			Button home = Build.Button(content, "Home", "Home", null);
			// The listener is added only after the MenuSwitchButton exists. No menu is set on it,
			// so it switches to its default.
			home.onClick.AddListener(home.gameObject.AddComponent<MenuSwitchButton>().OnClick);
			// Play again goes through the perk prompt, passing true.
			Build.Button(content, "PlayAgain", "Play again", () => PerkPrompt.Instance().TryShowPerk(true));
		}

		// A menu's opening animation: its event fires when it has played, a second after the menu opens.
		public class OpeningAnimation : MonoBehaviour {
			public UnityEngine.Events.UnityAction whenDone;

			void OnEnable() {
				// The method is named by string, so renaming Done stops the call without any
				// error. whenDone must be set before the second passes, because Done calls it
				// directly and throws if it is null.
				Invoke("Done", 1f);
			}

			void Done() {
				whenDone();
			}
		}

		/// <summary>
		/// Each marker is an Image with a child label named Name, empty at first.
		/// </summary>
		static Image Marker(Transform parent, string name) {
			Image marker = Build.Obj(name, parent, false).AddComponent<Image>();
			Build.Label(marker.transform, "Name", "");
			return marker;
		}
	}
}
