using System.Linq;
using Start;
using UnityEngine;
using Xunit;

public class LootTests {
	// From the start menu into an easy match of the given mode, through its countdown, the bots held
	// still so that only the test's own shots and grenades count.
	public static NetworkedPlayer Play(string mode) {
		Boot.Fresh();
		foreach (string c in new[] { "click Play", "click Skip", "click " + mode, "click Easy", "wait 8" }) Commands.Run(c);
		foreach (AIController bot in Object.FindObjectsOfType<AIController>()) {
			bot.enabled = false;
			bot.target = null;
		}
		return NetworkedPlayer.myPlayer;
	}

	static T AtFeet<T>(T pickup, Component who) where T : WorldPickup {
		pickup.Drop(who.transform.position + Vector3.up * 0.5f, Quaternion.identity);
		Commands.Run("wait 0.2");
		return pickup;
	}

	[Fact]
	public void AGunAndAnArmourPieceArePickedUpInAMatch() {
		NetworkedPlayer me = Play("Solo");
		Assert.Contains(Object.FindObjectsOfType<WorldPickup>(), p => !p.IsHidden() && !(p is CratePickup));

		GunPickup rifle = AtFeet(GunPickup.CreateFromDescriptor(Gun.GenerateDescriptor(Gun.Type.RIFLE, Rarity.RARE)), me);
		foreach (string c in new[] { "click RifleSlot/Take", "wait 1" }) Commands.Run(c);
		Assert.Equal(rifle.photonView.viewID, me.rifleDescriptor.worldCounterpartId);
		Assert.True(rifle.IsHidden());

		ClothingPickup armour = AtFeet(ClothingPickup.CreateRandom(Rarity.RARE), me);
		string slot = new[] { "", "", "", "Head", "Face", "Body", "Leg", "Foot", "Backpack" }[(int)armour.GetClothingType()];
		foreach (string c in new[] { "click " + slot + "Slot/Take", "wait 1" }) Commands.Run(c);
		Assert.True(armour.IsHidden());
		Assert.Equal(armour.descriptor.armorStat, me.armorStat);
	}

	[Fact]
	public void AmmoIsTakenUpToTheLimit() {
		NetworkedPlayer me = Play("Solo");
		me.photonView.RPC("EquipGunWithDescriptor", PhotonTargets.All, JsonUtility.ToJson(Gun.GenerateDescriptor(Gun.Type.SMG, Rarity.COMMON)));
		int before = me.smgAmmo;
		AmmoPickup box = AtFeet(AmmoPickup.Create(Gun.Type.SMG), me);
		Assert.True(box.IsHidden());
		Assert.True(me.smgAmmo > before);
		int full = 0;
		for (int i = 0; i < 12; ++i) {
			full = me.smgAmmo;
			box = AtFeet(AmmoPickup.Create(Gun.Type.SMG), me);
			me.transform.position += Vector3.right * 3;
		}
		Assert.Equal(full, me.smgAmmo);
		Assert.False(box.IsHidden());
	}

	[Fact]
	public void AGrenadeHurtsByDistanceSparesTeammatesAndHalvesItsThrower() {
		NetworkedPlayer me = Play("Duo");
		AIPlayer[] bots = Object.FindObjectsOfType<AIPlayer>().Where(b => b.IsAlive()).ToArray();
		AIPlayer mate = bots.First(b => me.IsTeammate(b));
		AIPlayer[] enemies = bots.Where(b => !me.IsTeammate(b)).Take(2).ToArray();
		Vector3 centre = me.transform.position + Vector3.forward * 10;
		NetworkedPlayer[] players = { me, mate, enemies[0], enemies[1] };
		Vector3[] offsets = { Vector3.left, Vector3.right, Vector3.forward, Vector3.back * 3 };
		for (int i = 0; i < players.Length; ++i) {
			Vector3 p = centre + offsets[i];
			players[i].transform.position = p;
			if (players[i] is AIPlayer) ((AIPlayer)players[i]).navAgent.Warp(p);
		}
		Grenade grenade = PhotonNetwork.Instantiate("Prefabs/Grenade", centre, Quaternion.identity, 0).GetComponent<Grenade>();
		grenade.Throw(centre, Vector3.zero, me);
		Commands.Run("wait 2");
		float[] lost = players.Select(p => 1 - p.healthTarget).ToArray();
		Assert.Equal(lost[2] / 2, lost[0], 3);
		Assert.Equal(0, lost[1]);
		Assert.True(lost[3] > 0 && lost[3] < lost[2]);
	}
}
