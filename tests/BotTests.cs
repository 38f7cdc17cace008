using System.Linq;
using Start;
using UnityEngine;
using Xunit;

public class BotTests {
	static void Place(NetworkedPlayer player, Vector3 position) {
		player.transform.position = position;
		if (player is AIPlayer) ((AIPlayer)player).navAgent.Warp(position);
	}

	[Fact]
	public void ASoloMatchWithBotsRunsToItsEnd() {
		NetworkedPlayer me = LootTests.Play("Solo", "Pro", false);
		Assert.Equal(19, Object.FindObjectsOfType<AIPlayer>().Length);
		string kills = "";
		for (int i = 0; i < 20 && MenusManager.Instance().GetCurMenuType() != MenuType.MP_MATCH_OVER; ++i) {
			Commands.Run("wait 5");
			kills += Commands.Show();
		}
		// Bots killed bots, the kill feed named them, and the match ended with the results.
		Assert.Matches("KillFeed/Killer:  Bot", kills);
		Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
	}

	// One bot fires at another running past 8 m away, the player near enough to make it fire.
	static float DamageDealt(string difficulty) {
		NetworkedPlayer me = LootTests.Play("Solo", difficulty);
		AIPlayer[] bots = Object.FindObjectsOfType<AIPlayer>().Where(b => b.IsAlive() && b.healthTarget == 1).Take(2).ToArray();
		Vector3 at = me.transform.position + Vector3.forward * 5;
		Place(bots[0], at);
		Place(bots[1], at + Vector3.forward * 8 + Vector3.left * 10);
		bots[1].SetDestination(at + Vector3.forward * 8 + Vector3.right * 10);
		bots[0].GetComponent<AIController>().target = bots[1];
		float health = bots[1].healthTarget;
		Commands.Run("wait 4");
		return health - bots[1].healthTarget;
	}

	[Fact]
	public void ProBotsAimBetterThanEasyOnes() {
		Assert.True(DamageDealt("Pro") > DamageDealt("Easy"));
	}

	[Fact]
	public void BotsSpareTheirTeammates() {
		NetworkedPlayer me = LootTests.Play("Duo");
		AIPlayer mate = Object.FindObjectsOfType<AIPlayer>().First(b => me.IsTeammate(b));
		AIPlayer enemy = Object.FindObjectsOfType<AIPlayer>().First(b => b.IsAlive() && !me.IsTeammate(b));
		// The player stands in the line of fire between the teammate and its enemy; the teammate does
		// not take the player for an enemy, and its shots do not hurt the player.
		Place(mate, me.transform.position + Vector3.back * 3);
		Place(enemy, me.transform.position + Vector3.forward * 5);
		Assert.NotEqual(me, mate.GetNearestEnemy());
		mate.GetComponent<AIController>().target = enemy;
		float health = me.healthTarget;
		Commands.Run("wait 4");
		Assert.True(mate.IsFiring());
		Assert.Equal(health, me.healthTarget);
	}

	[Fact]
	public void TheTeammateListShowsTheLivingByNumberAndTheDeadBySkull() {
		LootTests.Play("Squad");
		string list = Commands.Show();
		for (int i = 0; i < 4; ++i) Assert.Contains("TeammateList/Teammate" + i + "/Number: " + (i + 1), list);
		Assert.DoesNotContain("Skull", list);
		AIPlayer mate = Object.FindObjectsOfType<AIPlayer>().First(b => list.Contains("Teammate1/Name: " + b.name));
		mate.photonView.RPC("Die", PhotonTargets.All, Vector3.zero, 0f);
		Commands.Run("wait 1");
		list = Commands.Show();
		Assert.Contains("Teammate1/Skull: DEAD", list);
		Assert.DoesNotContain("Teammate1/Number", list);
		Assert.Contains("Teammate2/Number: 3", list);
	}

	[Fact]
	public void ARowOfADeadTeammateShowsTheLivingOneItIsRefilledWith() {
		LootTests.Play("Squad");
		string list = Commands.Show();
		NetworkedPlayer[] rows = Enumerable.Range(0, 4).Select(i => Object.FindObjectsOfType<NetworkedPlayer>().First(p => list.Contains("Teammate" + i + "/Name: " + p.name + "\n"))).ToArray();
		rows[1].photonView.RPC("Die", PhotonTargets.All, Vector3.zero, 0f);
		Commands.Run("wait 1");
		// Refilled without the dead teammate, its row holds the next one along, who lives.
		UIManager.Instance().PopulateTeammateUI(new[] { rows[0], rows[2], rows[3] }.ToList());
		Commands.Run("wait 1");
		list = Commands.Show();
		Assert.Contains("Teammate1/Number: 2", list);
		Assert.DoesNotContain("Skull", list);
	}
}
