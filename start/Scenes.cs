using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Start {
	// The scenes and prefabs of the game, built in code as the editor's scenes would hold them.
	// Each area of the game builds its part in its own file (Scenes.<Area>.cs).
	public static partial class Scenes {
		public static Dictionary<MenuType, Transform> menuRoots = new Dictionary<MenuType, Transform>();
		// The battle map's Arena object, set by BuildBattleMap for the loot and the bots.
		public static GameObject arena;

		public static void Register() {
			Engine.RegisterScene("Main", BuildMain);
			Engine.RegisterScene("Empty", () => { });
			for (int i = 1; i <= 4; ++i) {
				int n = i;
				Engine.RegisterScene("battleMap" + n, () => {
					arena = null;
					BuildBattleMap(n);
					BuildArMap();
					BuildLoot(arena);
					BuildBots(arena);
				});
			}
			Engine.RegisterScene("Tutorial", () => BuildTutorial());
			RegisterResourcesMenus();
			RegisterPrefabsCharacter();
			RegisterPrefabsMatch();
			RegisterPrefabsLoot();
			RegisterPrefabsBots();
		}

		static void BuildMain() {
			menuRoots.Clear();
			Transform canvas = Build.Obj("Canvas", null).transform;
			canvas.gameObject.AddComponent<Canvas>();
			BuildCore(canvas);
			BuildNetwork(canvas);
			BuildMenus(canvas);
			BuildResults();
			BuildCharacter(canvas);
			BuildShop(canvas);
			BuildMissions(canvas);
			BuildLobby(canvas);
			BuildAr(canvas);
			BuildCloud(canvas);
		}

		static partial void BuildCore(Transform canvas);
		static partial void BuildNetwork(Transform canvas);
		static partial void BuildMenus(Transform canvas);
		static partial void BuildResults();
		static partial void BuildCharacter(Transform canvas);
		static partial void BuildShop(Transform canvas);
		static partial void BuildMissions(Transform canvas);
		static partial void BuildLobby(Transform canvas);
		static partial void BuildAr(Transform canvas);
		static partial void BuildCloud(Transform canvas);
		static partial void BuildBattleMap(int n);
		static partial void BuildArMap();
		static partial void BuildLoot(GameObject arena);
		static partial void BuildBots(GameObject arena);
		static partial void BuildTutorial();
		static partial void RegisterResourcesMenus();
		static partial void RegisterPrefabsCharacter();
		static partial void RegisterPrefabsMatch();
		static partial void RegisterPrefabsLoot();
		static partial void RegisterPrefabsBots();
	}
}
