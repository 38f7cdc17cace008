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
		Assert.Equal(60, GameController.numCoins);
	}

	[Fact]
	public void LootBoxSpendsGemsOnlyWhenThereAreEnoughAndGemsAreBoughtOnlyPaid() {
		OpenCharacterMenu();
		Click("LootBox1");
		Assert.Equal(0, GameController.numGems);
		Assert.True(Object.FindObjectOfType<Purchaser>().transform.Find("GemStore").gameObject.activeSelf);
		Click("Gems20");
		Assert.Equal(0, GameController.numGems);
		Billing.Store.ApproveNextPurchase();
		Click("Gems20");
		Commands.Run("wait 3");
		Assert.Equal(20, GameController.numGems);
		Click("LootBox1");
		Assert.Equal(15, GameController.numGems);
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
		Assert.Equal(0, GameController.numGems);
	}
}
