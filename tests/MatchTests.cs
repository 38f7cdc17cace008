/*
 * Runs offline solo matches through the game's own command runner and checks movement, firing,
 * damage, armour, the zone, the attack stick's limit, footstep surfaces, AR tracers and the leader
 * arrow. Most tests start with Play, which boots fresh, clicks through the menus and disables
 * every bot controller, so only the test's own touches and hits change the match. Damage goes in
 * through Hit, which sends the same HitCheck remote call a shot sends, so the game's own armour,
 * kill and scoreboard paths run.
 */
using System.Collections.Generic;
using System.Linq;
using Start;
using UnityEngine;
using Xunit;

public class MatchTests {
	// From the start menu, offline, into an easy solo match, through its countdown; the bots stand still.
	static NetworkedPlayer Play() {
		Boot.Fresh();
		// The one-second wait lets the start menu come up before the first click; the seven-second
		// wait runs past the match countdown.
		foreach (string c in new[] { "wait 1", "click Offline", "click Play", "click Skip", "click Solo", "click Easy", "wait 7" }) Commands.Run(c);
		// Bots are disabled, not destroyed, so they still count as players and can still be hit.
		foreach (AIController bot in Object.FindObjectsOfType<AIController>()) bot.enabled = false;
		Assert.True(NetworkedPlayer.myPlayer.IsAlive());
		return NetworkedPlayer.myPlayer;
	}

	static void Hit(NetworkedPlayer target, NetworkedPlayer shooter, float damage) {
		// The shooter's view id and its bot id go with the hit, so a kill is credited to the
		// shooter, which the kill count and the top-player test rely on.
		target.photonView.RPC("HitCheck", PhotonTargets.All, damage, target.transform.position, Vector3.forward, shooter.photonView.viewID, shooter.AiPhotonViewId(), 0d, 0d);
	}

	[Fact]
	public void SoloMatchFromStartMenuToResults() {
		NetworkedPlayer me = Play();
		Vector3 start = me.transform.position;
		// Touch 0 is dragged from 0.3 to 0.5 of the screen height and held for a second; the
		// player must have gone more than 3 units forward along z.
		foreach (string c in new[] { "touch 0 0.2 0.3", "touch 0 0.2 0.5", "wait 1", "release 0" }) Commands.Run(c);
		Assert.True(me.transform.position.z - start.z > 3);

		// An SMG, as a gun pickup hands it over; the aim stick fires it.
		me.photonView.RPC("EquipGunWithDescriptor", PhotonTargets.All, JsonUtility.ToJson(Gun.GenerateDescriptor(Gun.Type.SMG, Rarity.COMMON)));
		// The ammo is read after equipping, so the check below sees only what two seconds of
		// firing used.
		int ammo = me.smgAmmo;
		Assert.Contains("SmgSlot/Ammo: " + ammo, Commands.Show());
		// Touch 1 on the right side is the aim stick; dragging it and holding fires the SMG.
		foreach (string c in new[] { "touch 1 0.7 0.3", "touch 1 0.8 0.3", "wait 2", "release 1" }) Commands.Run(c);
		Assert.True(me.smgAmmo < ammo);
		Assert.Contains("SmgSlot/Ammo: " + me.smgAmmo, Commands.Show());

		// Outside the play area the wall takes health until the player dies; then the results.
		ServerSideSettings.CurrentSettings().zoneDamages = new[] { 0.5f };
		// With the zone centre 50 units to the right and a radius of 10, the player stands 40
		// units outside, and eight seconds at a zone damage of 0.5 must kill.
		PlayAreaWall.playZoneActive = true;
		PlayAreaWall.playZoneCenter = me.transform.position + Vector3.right * 50;
		PlayAreaWall.playZoneRadius = 10;
		int coins = GameController.numCoins;
		Commands.Run("wait 8");
		// The player object may already be gone after death, hence the null check.
		Assert.True(me == null || me.isDead);
		Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
		string results = Commands.Show();
		// The place is shown out of 20 players.
		Assert.Matches("Place: #[0-9]+/20", results);
		// The coins line must show exactly what the match added.
		Assert.Contains("Results/Coins: +" + (GameController.numCoins - coins), results);
		Assert.True(GameController.numCoins > coins);
		// A fresh profile has no offline matches, so this match is the first counted.
		Assert.Equal(1, GameController.playerStats.offlineMatches);
		Commands.Run("click Home");
		Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
	}

	[Fact]
	public void ArmourCutsDamageAndNoHealthKills() {
		NetworkedPlayer me = Play();
		AIPlayer bot = Object.FindObjectsOfType<AIPlayer>().First(b => b.IsAlive());
		float health = me.healthTarget;
		Hit(me, bot, 20);
		// A 20-damage hit takes 0.2 off, so damage counts in hundredths of a full health of 1.
		Assert.Equal(health - 0.2f, me.healthTarget, 3);
		Clothing.ClothingComboDescriptor vest = new Clothing.ClothingComboDescriptor();
		vest.type = Clothing.Type.BODY_ARMOR;
		vest.armorStat = 10;
		vest.clothingParts = new Clothing.ClothingDescriptor[0];
		// A vest built by hand with no visible parts, sent as JSON through the equip remote call.
		me.photonView.RPC("EquipClothingWithDescriptor", PhotonTargets.All, JsonUtility.ToJson(vest));
		Hit(me, bot, 20);
		// With an armour stat of 10 the same hit costs only 0.1, so 0.3 is lost over both hits.
		Assert.Equal(health - 0.3f, me.healthTarget, 3);

		// A kill takes the bot off the scoreboard and counts for the player.
		int left = MatchManager.Instance().RemainingPlayers();
		// 1000 damage is far beyond any health, so one hit kills.
		Hit(bot, me, 1000);
		Assert.True(bot.isDead);
		Assert.Equal(left - 1, MatchManager.Instance().RemainingPlayers());
		Assert.Equal(1, MatchManager.Instance().MyKills());
		Assert.True(me.IsAlive());
	}

	[Fact]
	public void TheZoneHurtsOnlyOutsideIt() {
		NetworkedPlayer me = Play();
		PlayAreaWall.playZoneActive = true;
		PlayAreaWall.playZoneRadius = 10;
		PlayAreaWall.stage_static = 1;
		PlayAreaWall.playZoneCenter = me.transform.position;
		// ProcessPlayArea is called once directly; standing at the centre of the circle costs
		// nothing.
		me.ProcessPlayArea();
		Assert.Equal(1f, me.healthTarget);
		PlayAreaWall.playZoneCenter = me.transform.position + Vector3.right * 20;
		me.ProcessPlayArea();
		// Twenty units from the centre with a radius of 10 the player is outside, and at stage 1
		// one call costs 0.018 per second times this frame's deltaTime.
		Assert.Equal(1f - 0.018f * Time.deltaTime, me.healthTarget, 5);
	}

	[Fact]
	public void TheAttackStickStopsAtItsLimit() {
		Play();
		// The drag runs from 0.7 to 0.95 of the screen width, past the stick's limit, and is
		// released at once.
		foreach (string c in new[] { "touch 1 0.7 0.3", "touch 1 0.95 0.3", "release 1" }) Commands.Run(c);
		// However far the stick is dragged, the length of the fire vector is capped at this value.
		Assert.Equal(44f / 500f, InputManager2.Fire().magnitude, 4);
	}

	[Fact]
	public void BayouSurfacesHaveTheirOwnFootsteps() {
		Assert.Equal(SurfaceType.Stone, FootstepZone.NavMaskToSurfaceType(4096));
		Assert.Equal(SurfaceType.Marsh, FootstepZone.NavMaskToSurfaceType(8192));
		Assert.Equal(SurfaceType.Dock, FootstepZone.NavMaskToSurfaceType(16384));
	}

	// In AR only the table-top view is drawn: a tracer cast into a bot far outside it shows no trail.
	[Fact]
	public void TracersOutsideTheArViewShowNoTrail() {
		Boot.Fresh();
		// AR mode is set before the menus are clicked, so the match starts in it.
		GameController.arMode = true;
		foreach (string c in new[] { "wait 1", "click Offline", "click Play", "click Skip", "click Solo", "click Easy", "wait 7" }) Commands.Run(c);
		Vector3 me = NetworkedPlayer.myPlayer.transform.position;
		// Only a bot more than 30 units from the player is used.
		AIPlayer bot = Object.FindObjectsOfType<AIPlayer>().First(b => b.IsAlive() && Vector3.Distance(b.transform.position, me) > 30);
		// The tracer starts 3 units behind the bot and 1 unit up, with no rotation, so it faces
		// forward along z toward the bot.
		GameObject go = ObjectPoolManager.CreatePooled((GameObject)Resources.Load("Prefabs/BulletTracer"), bot.transform.position + Vector3.back * 3 + Vector3.up, Quaternion.identity);
		BulletTracer tracer = go.GetComponent<BulletTracer>();
		tracer.Init();
		// A buffer of 16 hits and an empty list are passed for the cast to fill.
		tracer.Cast(false, new RaycastHit[16], new List<RaycastHit>());
		Assert.All(go.GetComponentsInChildren<TrailRenderer>(), t => Assert.False(t.enabled));
	}

	[Fact]
	public void TheTopPlayerArrowShowsAPlayerBehindTheCamera() {
		Play();
		AIPlayer[] bots = Object.FindObjectsOfType<AIPlayer>().Where(b => b.IsAlive()).Take(2).ToArray();
		// The first bot kills the second, so it leads with a kill and becomes the top player.
		Hit(bots[1], bots[0], 1000);
		// The camera turned away from the top player, who is behind it a little to one side.
		Transform cam = Camera.main.transform;
		// The camera looks along the line from the bot to the camera, turned 15 degrees about the
		// vertical, so it faces away from the bot.
		cam.rotation = Quaternion.LookRotation(Quaternion.Euler(0, 15, 0) * (cam.position - bots[0].transform.position - Vector3.up));
		// Half a second lets the indicators update before they are checked.
		Commands.Run("wait 0.5");
		Assert.Equal(bots[0], PlayerIndicators.topDog);
		Assert.True(Object.FindObjectOfType<PlayerIndicators>().transform.Find("Arrow").gameObject.activeSelf);
	}
}
