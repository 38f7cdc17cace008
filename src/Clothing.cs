using System;
using UnityEngine;

// A wearable item: its catalogue data, the world model shown in menus and on the ground, and the
// parts that Rig moves onto a body. Which item is worn and which are unlocked is kept in
// PlayerPrefs.
public class Clothing : MonoBehaviour {

	public enum Type {
		SHIRT,
		PANTS,
		HAT,
		HEAD_ARMOR,
		MASK,
		BODY_ARMOR,
		LEG_ARMOR,
		SHOES,
		BACKPACK
	}

	public enum UnlockType {
		LOOTBOX,
		FACEBOOK_LIKE,
		TWITTER_FOLLOW,
		YOUTUBE_SUBSCRIBE,
		RATE_US,
		SHARE_SOCIAL
	}

	[Serializable]
	public class ClothingDescriptor {
		public string id;
	}

	[Serializable]
	public class ClothingComboDescriptor {
		public Type type;
		public Rarity rarity;
		public int worldCounterpartId;
		public ClothingDescriptor[] clothingParts;
		public float armorStat;
		public float speedStat;
		public float visibilityStat;
		public float capacityStat;
		public float healthStat;
		public float grenadeStat;
	}

	// Filled from the item's catalogue entry by PrefabFactory.CreateClothingPrefab.
	public string id;
	public Type type;
	public Rarity rarity;
	public UnlockType unlockType;
	public bool isStarterItem;
	public float armorStat;
	public float speedStat;
	public float visibilityStat;
	public float capacityStat;
	public float healthStat;
	public float grenadeStat;

	public GameObject worldModel;
	[HideInInspector] public ClothingComboDescriptor comboDescriptor;

	private static string SelectedKey(Type type) {
		return "selectedClothing_" + type;
	}

	public static void SelectClothing(Type type, string id) {
		PlayerPrefs.SetString(SelectedKey(type), id);
	}

	public static void DeselectClothing(Type type) {
		PlayerPrefs.DeleteKey(SelectedKey(type));
	}

	public static string SelectedClothingId(Type type) {
		return PlayerPrefs.GetString(SelectedKey(type), string.Empty);
	}

	// Unlock state is stored under the item's id, 1 meaning unlocked, as BodyPart and GameController
	// store it.
	public static bool IsIdUnlocked(string id) {
		return PlayerPrefs.GetInt(id, 0) == 1;
	}

	public static void UnlockId(string id) {
		PlayerPrefs.SetInt(id, 1);
	}

	public static void LockId(string id) {
		PlayerPrefs.SetInt(id, 0);
	}

	public static Type RandomArmorType(bool includeBackpack) {
		Type[] types = { Type.HEAD_ARMOR, Type.MASK, Type.BODY_ARMOR, Type.LEG_ARMOR, Type.SHOES, Type.BACKPACK };
		return types[UnityEngine.Random.Range(0, includeBackpack ? types.Length : types.Length - 1)];
	}

	// One model holding the world model of every part of the combo; parts whose id is not in the
	// catalogue are left out.
	public static GameObject CreateWorldModelFromDescriptor(ClothingComboDescriptor descriptor) {
		GameObject model = new GameObject(descriptor.type.ToString());
		foreach (ClothingDescriptor part in descriptor.clothingParts) {
			GameObject prefab = PrefabFactory.Instance().CreateClothingPrefab(part.id);
			if (prefab != null) {
				Clothing clothing = prefab.GetComponent<Clothing>();
				Instantiate(clothing.worldModel, model.transform, false);
				clothing.Recycle();
			}
		}
		return model;
	}

	public bool IsUnlocked() {
		return IsIdUnlocked(id);
	}

	// Describes this item at the given rarity with its catalogue stats, as pickups and players
	// pass it on.
	public void Generate(Rarity rarity) {
		this.rarity = rarity;
		comboDescriptor = new ClothingComboDescriptor();
		comboDescriptor.type = type;
		comboDescriptor.rarity = rarity;
		comboDescriptor.clothingParts = new ClothingDescriptor[] { new ClothingDescriptor() };
		comboDescriptor.clothingParts[0].id = id;
		comboDescriptor.armorStat = armorStat;
		comboDescriptor.speedStat = speedStat;
		comboDescriptor.visibilityStat = visibilityStat;
		comboDescriptor.capacityStat = capacityStat;
		comboDescriptor.healthStat = healthStat;
		comboDescriptor.grenadeStat = grenadeStat;
	}

	// Moves the parts made for the body's sex onto the body: head items onto both the normal and
	// the shooting head, leg items onto both legs, the rest onto the body pivot; the other sex's
	// parts are dropped. With purgeExistingItems the body's items of the same type go first. The
	// item itself then stays under the body pivot.
	public void Rig(Transform headPivot, Transform normalHead, Transform shootingHead, Transform bodyPivot, Transform rightArmPivot, Transform leftArmPivot, Transform rightLegPivot, Transform leftLegPivot, bool male, bool purgeExistingItems, bool unused) {
		Transform[] pivots;
		switch (type) {
		case Type.HAT:
		case Type.HEAD_ARMOR:
		case Type.MASK:
			pivots = new Transform[] { normalHead, shootingHead };
			break;
		case Type.PANTS:
		case Type.LEG_ARMOR:
		case Type.SHOES:
			pivots = new Transform[] { rightLegPivot, leftLegPivot };
			break;
		default:
			pivots = new Transform[] { bodyPivot };
			break;
		}

		if (purgeExistingItems) {
			foreach (Transform pivot in pivots) {
				foreach (ClothingPart part in pivot.GetComponentsInChildren<ClothingPart>(true)) {
					if (part.type == type) {
						Destroy(part.gameObject);
					}
				}
			}
			foreach (Clothing clothing in bodyPivot.GetComponentsInChildren<Clothing>(true)) {
				if (clothing.type == type) {
					Destroy(clothing.gameObject);
				}
			}
		}

		foreach (ClothingPart part in GetComponentsInChildren<ClothingPart>(true)) {
			if (part.male != male) {
				Destroy(part.gameObject);
				continue;
			}
			// A starter hat rigged as head armour counts as head armour from here on.
			part.type = type;
			for (int i = 1; i < pivots.Length; i++) {
				Instantiate(part.gameObject, pivots[i], false);
			}
			part.transform.SetParent(pivots[0], false);
		}
		transform.SetParent(bodyPivot, false);
	}

	public void Recycle() {
		Destroy(gameObject);
	}
}
