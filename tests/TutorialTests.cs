/*
 * Plays the tutorial from the start menu's button through each of its prompts, and quits it early
 * in a second test. Run feeds commands in order, and Take stands the player on a pickup and
 * presses its slot's button, so each pickup goes through the normal take path. Each prompt's Next
 * is clicked before the step it asks for, and the next prompt's text is checked to show the step
 * counted.
 */
using System.Linq;
using Start;
using UnityEngine;
using Xunit;

public class TutorialTests {
	static void Run(params string[] commands) {
		foreach (string c in commands) Commands.Run(c);
	}

	// Stands the player on the pickup and takes it with its slot's button.
	static void Take(NetworkedPlayer me, WorldPickup pickup, string slot) {
		me.transform.position = pickup.transform.position;
		Run("wait 0.2", "click " + slot + "Slot/Take", "wait 2");
	}

	[Fact]
	public void TheTutorialIsPlayedThroughFromItsButton() {
		Boot.Fresh();
		Run("wait 3");
		MissionsManager.Mission mission = MissionsManager.Instance().GetActiveMission(0);
		// Mission 0 is turned into a one-time tutorial mission and started, so finishing the
		// tutorial must complete it.
		mission.goal = MissionGoal.PLAY_TUTORIAL;
		mission.goalAmount = 1;
		mission.Start();
		Run("click Tutorial", "wait 8");
		NetworkedPlayer me = NetworkedPlayer.myPlayer;
		Assert.Contains("Prompt1/Text", Commands.Show());

		Run("click Prompt1/Next", "touch 0 0.2 0.3", "touch 0 0.2 0.5", "wait 5", "release 0");
		Assert.Contains("Prompt2/Text", Commands.Show());
		Run("click Prompt2/Next", "touch 1 0.7 0.3", "touch 1 0.8 0.3", "wait 2.5", "release 1");
		Assert.Contains("Prompt3/Text", Commands.Show());
		Run("click Prompt3/Next");
		Take(me, Object.FindObjectsOfType<GunPickup>().First(p => !p.IsHidden()), "Smg");
		Assert.NotNull(me.smgDescriptor);
		Assert.Contains("Prompt4/Text", Commands.Show());
		Run("click Prompt4/Next");
		// Indexed by clothing type; the first three types have no slot here.
		string[] slots = { "", "", "", "Head", "Face", "Body", "Leg", "Foot", "Backpack" };
		// ToList fixes the two pieces before any take changes which pickups are hidden.
		foreach (ClothingPickup armour in Object.FindObjectsOfType<ClothingPickup>().Where(p => !p.IsHidden()).Take(2).ToList()) {
			Take(me, armour, slots[(int)armour.GetClothingType()]);
		}
		Assert.Contains("Prompt5/A/Text", Commands.Show());

		// The fight: the bots come near, the zone starts; the player kills them and lives.
		Run("click A/Next", "click B/Next", "wait 30");
		Assert.True(PlayAreaWall.playZoneActive);
		foreach (AIPlayer bot in Object.FindObjectsOfType<AIPlayer>()) {
			// Every bot is killed with the player named as the shooter.
			bot.photonView.RPC("HitCheck", PhotonTargets.All, 1000f, bot.transform.position, Vector3.forward, me.photonView.viewID, -1, 0d, 0d);
		}
		Run("wait 5");
		Assert.True(me.IsAlive());
		Assert.Contains("Prompt6/First", Commands.Show());

		// Done: saved, the mission counts, and a first completion goes on to a real match.
		Run("click Prompt6/Next", "wait 6");
		Assert.True(GameController.HasDoneTutorial());
		Assert.True(mission.IsCompleted());
		// A first completion leads into a real match, whose manager must be exactly a
		// MatchManager.
		Assert.IsType<MatchManager>(MatchManager.Instance());
	}

	[Fact]
	public void QuittingTheTutorialEarlyReturnsToTheStartMenu() {
		Boot.Fresh();
		Run("wait 3", "click Tutorial", "wait 8", "click Prompt1/Next", "click Leave", "wait 1");
		Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
		// The tutorial manager is gone once the start menu is back.
		Assert.Null(Object.FindObjectOfType<TutorialManager>());
		Assert.False(GameController.HasDoneTutorial());
	}
}
