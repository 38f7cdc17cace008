/*
 * Checks a first boot's profile (40 coins, no gems, a 32-character friend id, a default head) and
 * that quitting and booting again without a fresh start keeps the friend id.
 */
using Start;
using UnityEngine;
using Xunit;

namespace Tests {
	public class StartTests {
		[Fact]
		public void FirstStartMakesAProfileThatASecondStartKeeps() {
			Boot.Fresh();
			Assert.Equal(40, GameController.numCoins);
			Assert.Equal(0, GameController.numGems);
			string friendId = PlayerPrefs.GetString("friendId");
			Assert.Equal(32, friendId.Length);
			Assert.Matches("^(male|female)_head_0[0-3]$", PlayerPrefs.GetString("defaultHeadId"));
			Commands.Run("wait 1");
			Assert.Contains("Coins: 40", Commands.Run("show"));

			Commands.Run("quit");
			Boot.Begin();
			Assert.Equal(friendId, PlayerPrefs.GetString("friendId"));
		}
	}
}
