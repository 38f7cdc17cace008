using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Start {
	// The character menu's head and clothing panels, the PrefabFactory with its catalogue, the soldier
	// stand, and the blank placeholder prefabs of bodies, heads and clothes.
	public static partial class Scenes {
		/// <summary>
		/// Each of these clothing types gets its own panel and opening button, in this order.
		/// </summary>
		static readonly Clothing.Type[] wardrobe = { Clothing.Type.HAT, Clothing.Type.SHIRT, Clothing.Type.PANTS, Clothing.Type.SHOES };

		static partial void RegisterPrefabsCharacter() {
			Engine.RegisterResource("Prefabs/BodyMale", () => BodyPrefab(true));
			Engine.RegisterResource("Prefabs/BodyFemale", () => BodyPrefab(false));
			Engine.RegisterResource("Prefabs/Head", HeadPrefab);
			Engine.RegisterResource("Prefabs/Clothing", ClothingPrefab);
		}

		static GameObject Mesh(string name, Transform parent, bool active = true) {
			GameObject go = Build.Obj(name, parent, active);
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			return go;
		}

		// Pivots named as the rig's bones, which Body looks up by name.
		static Object BodyPrefab(bool male) {
			GameObject go = Build.Obj(male ? "BodyMale" : "BodyFemale", null);
			go.AddComponent<Animator>();
			Body body = go.AddComponent<Body>();
			// The head and arms hang under body_pivot and move with it. The legs have a pivot of
			// their own.
			Transform bodyPivot = Build.Obj("body_pivot", go.transform).transform;
			Transform legs = Build.Obj("legs_pivot", go.transform).transform;
			Transform rightArm = Build.Obj("arm_right_pivot", bodyPivot).transform;
			Transform leftArm = Build.Obj("arm_left_pivot", bodyPivot).transform;
			// The arms (and the gun in the right hand) at shoulder height.
			rightArm.localPosition = leftArm.localPosition = Vector3.up * 1.2f;
			// Only the female body gets this extra object under the right arm.
			if (!male) Build.Obj("arm_right_female", rightArm);
			Mesh("hand_right", rightArm).AddComponent<SkinPart>();
			Mesh("hand_left", leftArm).AddComponent<SkinPart>();
			Build.Set(body, "headPivot", Build.Obj("head_pivot_anim", bodyPivot).transform);
			Build.Set(body, "bodyPivot", bodyPivot);
			Build.Set(body, "legsPivot", legs);
			Build.Set(body, "rightArmPivot", rightArm);
			Build.Set(body, "leftArmPivot", leftArm);
			Build.Set(body, "rightLegPivot", Build.Obj("leg_right_pivot", legs).transform);
			Build.Set(body, "leftLegPivot", Build.Obj("leg_left_pivot", legs).transform);
			// An empty array, so the field isn't left null.
			Build.Set(body, "rightArmParts", new GameObject[0]);
			Build.Set(body, "male", male);
			return go;
		}

		static Object HeadPrefab() {
			GameObject go = Build.Obj("Head", null);
			Head head = go.AddComponent<Head>();
			GameObject normal = Mesh("head_normal", go.transform);
			normal.AddComponent<SkinPart>();
			// The shooting head starts hidden, and the normal head shows.
			GameObject shooting = Mesh("head_shooting", go.transform, false);
			shooting.AddComponent<SkinPart>();
			Build.Set(head, "normalHead", normal);
			Build.Set(head, "shootingHead", shooting);
			return go;
		}

		// One part for each sex; the world model is a prefab of its own.
		static Object ClothingPrefab() {
			GameObject go = Build.Obj("Clothing", null);
			Clothing clothing = go.AddComponent<Clothing>();
			Mesh("male", go.transform).AddComponent<ClothingPart>().male = true;
			Mesh("female", go.transform).AddComponent<ClothingPart>().male = false;
			// The world model sits at the scene root, not under the clothing object.
			clothing.worldModel = Mesh("ClothingModel", null);
			return go;
		}

		static partial void BuildCharacter(Transform canvas) {
			GameObject factory = Build.Obj("PrefabFactory", null, false);
			// The catalogue JSON fills the factory's fields while it is inactive, before its Awake
			// runs.
			JsonUtility.FromJsonOverwrite(Data("Catalogue.json"), factory.AddComponent<PrefabFactory>());
			factory.SetActive(true);

			// Parented under MenuArena, so that must already exist.
			GameObject stand = Build.Obj("SoldierStand", MenuArena.Instance().transform, false);
			stand.AddComponent<SoldierStand>();
			stand.SetActive(true);

			Transform menu = menuRoots[MenuType.CHARACTER];
			GameObject heads = Panel(menu, "HeadPanel");
			CharacterPanel headPanel = heads.AddComponent<CharacterPanel>();
			PanelFields(headPanel, heads);
			Transform entryParent = heads.transform.Find("Scroll/Entries");
			// The prototype entry stays inactive and is handed to the panel as entryProto.
			GameObject e = Build.Obj("Entry", entryParent, false);
			CharacterPanelEntry entry = e.AddComponent<CharacterPanelEntry>();
			EntryFields(entry, e, heads, entry.OnButtonPressed);
			Build.Set(entry, "characterPanel", headPanel);
			Build.Set(entry, "bodyModelParent", Build.Obj("Model", e.transform).transform);
			Build.Set(headPanel, "entryProto", entry);
			Build.Button(menu, "Heads", "Heads", () => heads.SetActive(true));

			foreach (Clothing.Type type in wardrobe) {
				// Names come from the enum, such as HATPanel.
				GameObject clothes = Panel(menu, type + "Panel");
				ClothingPanel panel = clothes.AddComponent<ClothingPanel>();
				panel.clothingType = type;
				PanelFields(panel, clothes);
				entryParent = clothes.transform.Find("Scroll/Entries");
				// Remove sits among the entries, ahead of the prototype.
				Build.Set(panel, "removeButton", Build.Button(entryParent, "Remove", "Remove", panel.RemoveClothing).transform);
				GameObject c = Build.Obj("Entry", entryParent, false);
				ClothingPanelEntry clothingEntry = c.AddComponent<ClothingPanelEntry>();
				EntryFields(clothingEntry, c, clothes, clothingEntry.OnButtonPressed);
				Build.Set(clothingEntry, "clothingPanel", panel);
				Build.Set(clothingEntry, "rarityColors", new Color[] { Color.white, Color.green, Color.blue });
				// The Lock that EntryFields just made. EntryFields must run first, or Find returns
				// null.
				Transform lockObject = c.transform.Find("Lock");
				Build.Obj("LockIcon", lockObject).AddComponent<Image>();
				foreach (string badge in new[] { "facebook", "twitter", "rate", "youtube", "share" }) {
					// One field per badge: locked_facebook holds the object Locked_facebook, and
					// so on.
					Build.Set(clothingEntry, "locked_" + badge, Build.Obj("Locked_" + badge, lockObject));
				}
				// Adding a RectTransform replaces the plain Transform that Obj created.
				Transform center = Build.Obj("Center", c.transform).AddComponent<RectTransform>();
				Build.Set(clothingEntry, "centerTransform", center);
				Build.Set(clothingEntry, "scalerTransform", Build.Obj("Scaler", center).AddComponent<RectTransform>());
				Build.Set(clothingEntry, "clothingParentTransform", Build.Obj("ClothingParent", center).AddComponent<RectTransform>());
				Build.Set(clothingEntry, "border", Build.Obj("Border", c.transform));
				Build.Set(panel, "entryProto", clothingEntry);
				Build.Button(menu, type.ToString(), type.ToString(), () => clothes.SetActive(true));
			}
		}

		// A panel as CharacterPanel and ClothingPanel hold it: a scroll view of entries, a loading bar
		// under a cover, and a button that closes it. Left inactive until its button opens it.
		static GameObject Panel(Transform menu, string name) {
			// Scroll/Entries, LoadingCover/LoadingBar and Close are found by these paths in
			// PanelFields and BuildCharacter, so renaming one breaks those lookups.
			GameObject panel = Build.Obj(name, menu, false);
			GameObject scroll = Build.Obj("Scroll", panel.transform);
			scroll.AddComponent<RectTransform>();
			scroll.AddComponent<ScrollRect>();
			Build.Obj("Entries", scroll.transform);
			GameObject cover = Build.Obj("LoadingCover", panel.transform);
			Build.Obj("LoadingBar", cover.transform).AddComponent<Image>();
			Build.Button(panel.transform, "Close", "Close", () => panel.SetActive(false));
			return panel;
		}

		static void PanelFields(MonoBehaviour panel, GameObject go) {
			Build.Set(panel, "entryParent", go.transform.Find("Scroll/Entries"));
			Build.Set(panel, "scrollRect", go.transform.Find("Scroll").GetComponent<ScrollRect>());
			Build.Set(panel, "loadingCover", go.transform.Find("LoadingCover").gameObject);
			Build.Set(panel, "loadingBar", go.transform.Find("LoadingCover/LoadingBar").GetComponent<Image>());
			Build.Set(panel, "dismissButton", go.transform.Find("Close").GetComponent<Button>());
		}

		// The fields CharacterPanelEntry and ClothingPanelEntry share; the entry is its own button.
		static void EntryFields(MonoBehaviour entry, GameObject go, GameObject panel, UnityEngine.Events.UnityAction onClick) {
			Image image = go.AddComponent<Image>();
			go.AddComponent<Button>().onClick.AddListener(onClick);
			GameObject lockObject = Build.Obj("Lock", go.transform);
			Build.Set(entry, "lockObject", lockObject);
			Build.Set(entry, "lockText", Build.Label(lockObject.transform, "LockText", "Locked"));
			Build.Set(entry, "selectedImage", Build.Obj("Selected", go.transform));
			Build.Set(entry, "contents", Build.Obj("Contents", go.transform));
			Build.Set(entry, "mainImage", image);
			// This is the scroll view's RectTransform, not the ScrollRect component the panel
			// gets.
			Build.Set(entry, "scrollRect", panel.transform.Find("Scroll").GetComponent<RectTransform>());
		}
	}
}
