/*
 * Checks the mission cycle on a fresh profile: starting a mission changes the coins by its accept
 * value, progress equal to its goal completes it, and claiming pays its reward only once. A
 * mission whose end date has passed is swapped for a new one with time left.
 */
using System;
using Start;
using Xunit;

public class MissionTests {
	[Fact]
	public void MissionIsStartedAdvancedByAMatchAndClaimedOnce() {
		Boot.Fresh();
		Commands.Run("wait 1");
		MissionsManager.Mission m = MissionsManager.Instance().GetActiveMission(0);
		int coins = GameController.numCoins;
		Assert.Equal("", Commands.Run("click Mission0/Available/Start"));
		Commands.Run("wait 3");
		// The waits let each coin change land before the coins are read.
		Assert.Equal(coins + m.acceptValue, GameController.numCoins);

		MissionsManager.Instance().ProgressMissions(m.goal, m.goalAmount);
		Commands.Run("wait 1");
		coins = GameController.numCoins;
		Assert.Equal("", Commands.Run("click Mission0/Completed/Claim"));
		Commands.Run("wait 3");
		Assert.Equal(coins + m.rewardValue, GameController.numCoins);
		Assert.False(m.Claim());
	}

	[Fact]
	public void ExpiredMissionIsReplaced() {
		Boot.Fresh();
		Commands.Run("wait 1");
		MissionsManager.Mission m = MissionsManager.Instance().GetActiveMission(1);
		// The end date is stored as a DateTime binary value; one minute in the past makes the
		// mission expired at the next check.
		m.endDate = DateTime.Now.AddMinutes(-1).ToBinary();
		Commands.Run("wait 1");
		MissionsManager.Mission replaced = MissionsManager.Instance().GetActiveMission(1);
		Assert.NotSame(m, replaced);
		Assert.False(replaced.TimeIsUp());
	}
}
