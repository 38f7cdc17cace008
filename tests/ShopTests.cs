/*
 * Exercises the coin, gem and upgrade shops on a fresh profile through real button clicks, then
 * the shrinking of the start bonus gun. Click asserts an empty result, which means the button was
 * reachable and pressed, so a covered or missing button fails the test at once.
 */
using Start;
using UnityEngine;
using Xunit;

public class ShopTests {
	static void Click(string name) {
		Assert.Equal("", Commands.Run("click " + name));
	}

	static void OpenCharacterMenu() {
		Boot.Fresh();
		Commands.Run("wait 1");
		Click("Character");
	}

	[Fact]
	public void CoinsVideoAddsTwentyCoins() {
		OpenCharacterMenu();
		Click("WatchCoinsVideo");
		Commands.Run("wait 3");
		// A fresh profile starts with 40 coins, so the video's twenty make 60.
		Assert.Equal(60, GameController.numCoins);
	}

	[Fact]
	public void LootBoxSpendsGemsOnlyWhenThereAreEnoughAndGemsAreBoughtOnlyPaid() {
		OpenCharacterMenu();
		// With no gems the loot box does not open, and the gem store is shown instead.
		Click("LootBox1");
		Assert.Equal(0, GameController.numGems);
		Assert.True(Object.FindObjectOfType<Purchaser>().transform.Find("GemStore").gameObject.activeSelf);
		// Without an approved purchase the gem pack gives nothing.
		Click("Gems20");
		Assert.Equal(0, GameController.numGems);
		Billing.Store.ApproveNextPurchase();
		Click("Gems20");
		Commands.Run("wait 3");
		Assert.Equal(20, GameController.numGems);
		Click("LootBox1");
		// The loot box costs 5 of the 20 gems.
		Assert.Equal(15, GameController.numGems);
		// The text shown by the loot box menu is the id of the clothing piece it unlocked.
		Assert.True(Clothing.IsIdUnlocked(Object.FindObjectOfType<LootBoxMenuController>().GetComponentInChildren<UnityEngine.UI.Text>().text));
	}

	[Fact]
	public void UpgradeIsRefusedWithoutGems() {
		OpenCharacterMenu();
		Click("Speed");
		Click("UpgradeSpeed");
		Assert.Equal(0, GameController.speedLevel);
		GameController.GetGems(5);
		Click("UpgradeSpeed");
		Assert.Equal(1, GameController.speedLevel);
		// The first speed level costs all 5 gems.
		Assert.Equal(0, GameController.numGems);
	}

	[Fact]
	public void TheBonusGunIsShrunkToFitItsPrompt() {
		Boot.Fresh();
		Commands.Run("wait 1");
		// Guns a unit across and high, in a prompt area half a unit across and high (the left and
		// bottom limits at the origin).
		foreach (Gun.Type type in new[] { Gun.Type.SMG, Gun.Type.SHOTGUN, Gun.Type.RIFLE }) {
			Build.Obj("Body", Resources.Load<GameObject>("Prefabs/Guns/" + type).transform).AddComponent<MeshRenderer>();
		}
		Transform bonus = PerkPrompt.Instance().transform.Find("BonusPrompt");
		bonus.Find("rightLimit").position = Vector3.right * 0.5f;
		bonus.Find("topLimit").position = Vector3.up * 0.5f;
		Assert.True(PerkPrompt.Instance().PresentStartBonusPrompt());
		// Passing true includes inactive renderers, so every part of the gun is measured.
		MeshRenderer[] parts = bonus.Find("Scaler").GetComponentsInChildren<MeshRenderer>(true);
		Bounds gun = parts[0].bounds;
		foreach (MeshRenderer part in parts) gun.Encapsulate(part.bounds);
		// The bounds start from the first part and grow to cover the rest; 0.501 allows for
		// rounding.
		Assert.True(gun.size.x <= 0.501f && gun.size.y <= 0.501f);
	}
}
