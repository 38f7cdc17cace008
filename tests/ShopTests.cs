using Start;
using UnityEngine;
using Xunit;

public class ShopTests {
	[Fact]
	public void CoinsVideoAddsTwentyCoins() {
		Boot.Fresh();
		Commands.Run("click StartMenuTransitionButton");
		int coins = GameController.numCoins;
		Commands.Run("click WatchCoinsVideo");
		Commands.Run("wait 5");
		Assert.Equal(coins + 20, GameController.numCoins);
	}

	[Fact]
	public void LootBoxSpendsGemsOnlyWhenThereAreEnough() {
		Boot.Fresh();
		Commands.Run("click StartMenuTransitionButton");
		Commands.Run("click LootBox1");
		Assert.Equal(0, GameController.numGems);
		Assert.True(Object.FindObjectOfType<Purchaser>().transform.GetChild(0).gameObject.activeSelf);
		GameController.GetGems(5);
		Commands.Run("click LootBox1");
		Assert.Equal(0, GameController.numGems);
		string id = Object.FindObjectOfType<LootBoxMenuController>().GetComponentInChildren<UnityEngine.UI.Text>().text;
		Assert.True(Clothing.IsIdUnlocked(id));
	}

	[Fact]
	public void UpgradeIsRefusedWithoutGems() {
		Boot.Fresh();
		Commands.Run("click StartMenuTransitionButton");
		Commands.Run("click UpgradeSpeed");
		Assert.Equal(0, GameController.speedLevel);
	}
}
