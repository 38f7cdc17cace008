using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens a bought loot box: unlocks a random locked loot-box item from the clothing catalogue,
/// of the box's rarity when one is left, and shows it.
/// </summary>
public class LootBoxMenuController : MonoBehaviour {
	[SerializeField] Text itemText;

	/// <summary>
	/// Box types 1, 2 and 3 hold common, uncommon and rare items.
	/// </summary>
	public void Open(int type, bool withSound) {
		Rarity rarity = (Rarity)Mathf.Clamp(type - 1, 0, (int)Rarity.RARE);
		List<string> locked = new List<string>();
		List<string> ofRarity = new List<string>();
		foreach (Clothing.Type clothingType in System.Enum.GetValues(typeof(Clothing.Type))) {
			PrefabFactory.PrefabEntry[] entries = PrefabFactory.Instance().StarterClothingEntries(clothingType);
			if (entries == null) {
				continue;
			}
			foreach (PrefabFactory.PrefabEntry entry in entries) {
				Clothing clothing = PrefabFactory.Instance().CreateClothingPrefab(entry.id).GetComponent<Clothing>();
				if (clothing.unlockType == Clothing.UnlockType.LOOTBOX && !clothing.IsUnlocked()) {
					locked.Add(entry.id);
					if (clothing.rarity == rarity) {
						ofRarity.Add(entry.id);
					}
				}
				clothing.Recycle();
			}
		}
		if (ofRarity.Count == 0) {
			ofRarity = locked;
		}
		itemText.text = string.Empty;
		if (ofRarity.Count > 0) {
			string id = ofRarity[Random.Range(0, ofRarity.Count)];
			Clothing.UnlockId(id);
			itemText.text = id;
		}
		if (withSound) {
			SoundManager.PlaySound2D(GameSound.Menu_OpenLootCrate, 1f);
		}
		MissionsManager.Instance().ProgressMissions(MissionGoal.OPEN_LOOT, 1);
		GameController.Save();
	}

	public void Close() {
		gameObject.SetActive(false);
	}
}
