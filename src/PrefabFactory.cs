using System;
using UnityEngine;

// The catalogue of heads and clothing (set on the scene object from Data/Catalogue.json) and the
// prefabs of bodies, heads and clothes made from it.
public class PrefabFactory : MonoBehaviour {

	[Serializable]
	public class PrefabEntry {
		public string id;
		// Heads.
		public bool male;
		public Color skinColor = Color.white;
		// Clothing.
		public Clothing.Type type;
		public Rarity rarity;
		public Clothing.UnlockType unlockType;
		public bool isStarterItem;
		public float armorStat;
		public float speedStat;
		public float visibilityStat;
		public float capacityStat;
		public float healthStat;
		public float grenadeStat;
	}

	private static PrefabFactory instance;

	public PrefabEntry[] headEntries;
	[SerializeField] private PrefabEntry[] clothingEntries;
	[SerializeField] private Material skinMaterial;

	public static PrefabFactory Instance() {
		return instance;
	}

	void Awake() {
		DontDestroyOnLoad(gameObject);
		instance = this;
	}

	public string[] ClothingIds() {
		return Array.ConvertAll(clothingEntries, e => e.id);
	}

	// The items of a type that the wardrobe shows: its starter items, locked or not, and every
	// other item once unlocked.
	public PrefabEntry[] StarterClothingEntries(Clothing.Type type) {
		return Array.FindAll(clothingEntries, e => e.type == type && (e.isStarterItem || Clothing.IsIdUnlocked(e.id)));
	}

	// A new clothing object carrying the item's catalogue data, or null for an unknown id.
	public GameObject CreateClothingPrefab(string id) {
		PrefabEntry entry = Array.Find(clothingEntries, e => e.id == id);
		if (entry == null) {
			return null;
		}
		GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Clothing"));
		go.name = id;
		// The entry's fields carry the same names as the item's own.
		JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(entry), go.GetComponent<Clothing>());
		return go;
	}

	public GameObject CreateBodyPrefab(bool male) {
		return Instantiate(Resources.Load<GameObject>(male ? "Prefabs/BodyMale" : "Prefabs/BodyFemale"));
	}

	public string RandomHeadPrefabId() {
		return headEntries[UnityEngine.Random.Range(0, headEntries.Length)].id;
	}

	public string RandomStarterHatId() {
		return RandomId(e => e.isStarterItem && e.type == Clothing.Type.HAT);
	}

	public string RandomStarterShirtId() {
		return RandomId(e => e.isStarterItem && e.type == Clothing.Type.SHIRT);
	}

	public string RandomStarterPantsId() {
		return RandomId(e => e.isStarterItem && e.type == Clothing.Type.PANTS);
	}

	public string RandomStarterShoeId() {
		return RandomId(e => e.isStarterItem && e.type == Clothing.Type.SHOES);
	}

	// A random loot item of the type and rarity; with anyRarityIfNone, one of any rarity when the
	// catalogue has none of that rarity.
	public string RandomArmorPrefabId(Rarity rarity, Clothing.Type type, bool anyRarityIfNone) {
		string id = RandomId(e => !e.isStarterItem && e.type == type && e.rarity == rarity);
		if (id == null && anyRarityIfNone) {
			id = RandomId(e => !e.isStarterItem && e.type == type);
		}
		return id;
	}

	// The skin shader fades skin outside the play area as the global shader values do.
	public void SetSkinMaterialProperties(Vector4 center, float radius) {
		skinMaterial.SetVector("_GlobalCenter", center);
		skinMaterial.SetFloat("_GlobalRadius", radius);
	}

	private string RandomId(Predicate<PrefabEntry> match) {
		PrefabEntry[] found = Array.FindAll(clothingEntries, match);
		return found.Length > 0 ? found[UnityEngine.Random.Range(0, found.Length)].id : null;
	}
}
