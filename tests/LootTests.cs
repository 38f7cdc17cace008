using System.Linq;
using Start;
using UnityEngine;
using Xunit;

public class LootTests {
	// From the start menu into an offline match of the given mode and difficulty, through its
	// countdown; the bots held still unless asked, so that only the test's own shots and grenades
	// count.
	public static NetworkedPlayer Play(string mode, string difficulty = "Easy", bool still = true) {
		Boot.Fresh();
		// A player who has played before and won every trophy, for whom every difficulty is open.
		TrophiesManager.trophyUnlocked = 4;
		PlayerPrefs.SetInt("hasPlayedFirstGame", 1);
		foreach (string c in new[] { "click Offline", "click Play", "click " + mode, "click " + difficulty, "wait 9" }) Commands.Run(c);
		foreach (AIController bot in Object.FindObjectsOfType<AIController>()) {
			bot.enabled = !still;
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
		// A laser pointer on the gun goes out with it and comes back when the gun drops again.
		GameObject laser = Build.Obj("Laser", rifle.transform);
		laser.AddComponent<LaserPointer>();
		foreach (string c in new[] { "click RifleSlot/Take", "wait 1" }) Commands.Run(c);
		Assert.Equal(rifle.photonView.viewID, me.rifleDescriptor.worldCounterpartId);
		Assert.True(rifle.IsHidden());
		// A better rifle replaces it, and the old one drops back into the world.
		GunPickup better = AtFeet(GunPickup.CreateFromDescriptor(Gun.GenerateDescriptor(Gun.Type.RIFLE, Rarity.RARE)), me);
		foreach (string c in new[] { "click RifleSlot/Take", "wait 1" }) Commands.Run(c);
		Assert.Equal(better.photonView.viewID, me.rifleDescriptor.worldCounterpartId);
		Assert.False(rifle.IsHidden());
		Assert.True(laser.activeSelf);

		ClothingPickup armour = AtFeet(ClothingPickup.CreateRandom(Rarity.RARE), me);
		string slot = new[] { "", "", "", "Head", "Face", "Body", "Leg", "Foot", "Backpack" }[(int)armour.GetClothingType()];
		foreach (string c in new[] { "click " + slot + "Slot/Take", "wait 1" }) Commands.Run(c);
		Assert.True(armour.IsHidden());
	}

	[Fact]
	public void ABotKilledInAMatchLeavesACrateWithItsGunWhichThePlayerTakes() {
		NetworkedPlayer me = Play("Solo");
		AIPlayer bot = Object.FindObjectsOfType<AIPlayer>().First(b => b.IsAlive());
		int botPistol = bot.pistolDescriptor.worldCounterpartId, myPistol = me.pistolDescriptor.worldCounterpartId;
		bot.photonView.RPC("HitCheck", PhotonTargets.All, 1000f, bot.transform.position, Vector3.forward, me.photonView.viewID, -1, 0d, 0d);
		CratePickup crate = Object.FindObjectsOfType<CratePickup>().Single(c => !c.IsHidden());
		Assert.True(Vector3.Distance(crate.transform.position, bot.transform.position) < 1);

		// The player walks onto it and takes the bot's pistol; its own starting pistol drops where it stood.
		me.transform.position = crate.transform.position;
		foreach (string c in new[] { "wait 0.2", "click PistolSlot/Take", "wait 1" }) Commands.Run(c);
		Assert.Equal(botPistol, me.pistolDescriptor.worldCounterpartId);
		Assert.False(PhotonView.Find(myPistol).GetComponent<GunPickup>().IsHidden());
	}

	[Fact]
	public void AComparedGunFitsTheComparisonPanelAndAPickupNotYetSetUpComparesNothing() {
		Play("Solo");
		WeaponSlot slot = GameObject.Find("RifleSlot").GetComponent<WeaponSlot>();
		// A rifle a unit across and high; the equipped gun's panel is 4 across and high, the
		// comparison panel 0.5.
		Build.Obj("Body", Resources.Load<GameObject>("Prefabs/Guns/RIFLE").transform).AddComponent<MeshRenderer>();
		RectTransform scaler = Build.Obj("Scaler", null).AddComponent<RectTransform>();
		Build.Set(slot, "comparisonScalerTransform", scaler);
		foreach (string limit in new[] { "rightLimit", "topLimit", "comparisonRightLimit", "comparisonTopLimit" }) {
			RectTransform at = Build.Obj(limit, null).AddComponent<RectTransform>();
			at.position = (limit.StartsWith("comparison") ? 0.5f : 4f) * (limit.EndsWith("ightLimit") ? Vector3.right : Vector3.up);
			Build.Set(slot, limit, at);
		}
		slot.SetComparison(GunPickup.CreateFromDescriptor(Gun.GenerateDescriptor(Gun.Type.RIFLE, Rarity.RARE)));
		MeshRenderer[] parts = scaler.GetComponentsInChildren<MeshRenderer>();
		Bounds gun = parts[0].bounds;
		foreach (MeshRenderer part in parts) gun.Encapsulate(part.bounds);
		Assert.True(gun.size.x <= 0.501f && gun.size.y <= 0.501f);

		// A pickup whose gun has not arrived yet clears the comparison, and the ammo still shows.
		GunPickup unset = PhotonNetwork.InstantiateSceneObject("Prefabs/GunPickup", Vector3.down * 10, Quaternion.identity, 0, new object[0]).GetComponent<GunPickup>();
		slot.SetComparison(unset);
		Assert.Null(slot.currentComparisonPickup);
		slot.UpdateAmmo(10, 30, 0);
		Assert.Contains("RifleSlot/Ammo: 10", Commands.Show());
	}

	[Fact]
	public void AmmoIsTakenUpToTheLimit() {
		NetworkedPlayer me = Play("Solo");
		me.photonView.RPC("EquipGunWithDescriptor", PhotonTargets.All, JsonUtility.ToJson(Gun.GenerateDescriptor(Gun.Type.SMG, Rarity.COMMON)));
		me.smgAmmo = 0;
		AmmoPickup box = AtFeet(AmmoPickup.Create(Gun.Type.SMG), me);
		Assert.True(box.IsHidden());
		Assert.Equal(AmmoPickup.AmmoAmount(Gun.Type.SMG), me.smgAmmo);
		int full = 0;
		for (int i = 0; i < 12; ++i) {
			full = me.smgAmmo;
			me.transform.position += Vector3.right * 3;
			box = AtFeet(AmmoPickup.Create(Gun.Type.SMG), me);
		}
		Assert.Equal(full, me.smgAmmo);
		Assert.False(box.IsHidden());
	}

	[Fact]
	public void AGrenadeHurtsByDistanceSparesTeammatesAndHalvesItsThrower() {
		NetworkedPlayer me = Play("Duo");
		AIPlayer[] bots = Object.FindObjectsOfType<AIPlayer>().Where(b => b.IsAlive()).ToArray();
		AIPlayer[] enemies = bots.Where(b => !me.IsTeammate(b)).Take(2).ToArray();
		// The player's teammate throws: the thrower at 1 m, the player at 1 m, enemies at 1 and 3 m.
		NetworkedPlayer[] players = { bots.First(b => me.IsTeammate(b)), me, enemies[0], enemies[1] };
		Vector3 centre = me.transform.position + Vector3.forward * 10;
		Vector3[] offsets = { Vector3.left, Vector3.right, Vector3.forward, Vector3.back * 3 };
		for (int i = 0; i < players.Length; ++i) {
			players[i].transform.position = centre + offsets[i];
			if (players[i] is AIPlayer) ((AIPlayer)players[i]).navAgent.Warp(centre + offsets[i]);
		}
		Grenade grenade = PhotonNetwork.Instantiate("Prefabs/Grenade", centre, Quaternion.identity, 0).GetComponent<Grenade>();
		// Thrown from where it lies, so it stays at the centre until its fuse ends.
		grenade.GetComponent<Rigidbody>().isKinematic = true;
		float[] health = players.Select(p => p.healthTarget).ToArray();
		grenade.Throw(centre, Vector3.zero, players[0]);
		Commands.Run("wait 2");
		float[] lost = players.Select((p, i) => health[i] - p.healthTarget).ToArray();
		Assert.Equal(lost[2] / 2, lost[0], 3);
		Assert.Equal(0, lost[1]);
		Assert.True(lost[3] > 0 && lost[3] < lost[2]);
	}
}
