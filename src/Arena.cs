/*
 * Holds the current arena's layout and pickup bookkeeping for a networked match. Awake publishes
 * the instance through Current(), and the origin, right and forward transforms define a flat grid
 * that maps normalized (0..1, 0..1) coordinates to world positions, which is used to scatter loot
 * at random walkable spots. Every registered pickup puts its child colliders into static lookup
 * tables, so a hit collider can be traced back to its pickup. Each pickup also goes into a
 * per-type list, which the master-client RPCs search by Photon view ID. Grenade RPCs play pooled
 * effects and sounds, and TestReachability draws a navmesh debug grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

public partial class Arena : Photon.PunBehaviour {
	[SerializeField] private SurfaceType defaultSurface;
	[SerializeField] private Color clearColor;
	[SerializeField] private AIWanderLoop aiWanderLoop;
	[SerializeField] private Transform origin;
	[SerializeField] private Transform right;
	[SerializeField] private Transform forward;
	[SerializeField] public LootArea[] lootAreas;
	[SerializeField] private GameObject grenadePrefab;
	[SerializeField] private GameObject grenadeSplashPrefab;

	private const int worldDictSegmentation = 10;
	private const int outdoorMask = 47504;
	private const int indoorMask = 214624;

	/// <summary>
	/// Holds colliders of every pickup type, grouped into buckets by GetSegmentKey. These tables
	/// are static, so they outlive an arena until PurgeColliderDictionaries clears them.
	/// </summary>
	private static Dictionary<int, Dictionary<Collider, WorldPickup>> worldPickupColliderDictionary = new Dictionary<int, Dictionary<Collider, WorldPickup>>();
	/// <summary>
	/// The per-type tables map the same colliders to the concrete pickup class. Only the ammo table
	/// has a public lookup in this class.
	/// </summary>
	private static Dictionary<Collider, GunPickup> gunPickupColliderDictionary = new Dictionary<Collider, GunPickup>();
	private static Dictionary<Collider, ClothingPickup> clothingPickupColliderDictionary = new Dictionary<Collider, ClothingPickup>();
	private static Dictionary<Collider, AmmoPickup> ammoPickupColliderDictionary = new Dictionary<Collider, AmmoPickup>();
	private static Dictionary<Collider, HealthPickup> healthPickupColliderDictionary = new Dictionary<Collider, HealthPickup>();
	private static Dictionary<Collider, GrenadePickup> grenadePickupColliderDictionary = new Dictionary<Collider, GrenadePickup>();
	private static Dictionary<Collider, CratePickup> cratePickupColliderDictionary = new Dictionary<Collider, CratePickup>();

	/// <summary>
	/// Set in Awake, so the last arena to wake is the one Current() returns.
	/// </summary>
	private static Arena currentArena;

	/// <summary>
	/// Cached lengths of the right and forward axes, filled by WorldPositionToNormalizedPosition
	/// while they are still zero.
	/// </summary>
	private float width;
	private float depth;

	/// <summary>
	/// Default guns have their own list, and DropGunPickup searches it only after gunPickups.
	/// </summary>
	private List<GunPickup> defaultGunPickups = new List<GunPickup>();
	private List<GunPickup> gunPickups = new List<GunPickup>();
	private List<ClothingPickup> clothingPickups = new List<ClothingPickup>();
	private List<AmmoPickup> ammoPickups = new List<AmmoPickup>();
	private List<HealthPickup> healthPickups = new List<HealthPickup>();
	private List<GrenadePickup> grenadePickups = new List<GrenadePickup>();
	private List<CratePickup> cratePickups = new List<CratePickup>();

	/// <summary>
	/// Cached axis vectors measured from the origin. A value of zero means they have not been
	/// computed yet.
	/// </summary>
	private Vector3 originToRight = Vector3.zero;
	private Vector3 originToForward = Vector3.zero;

	/// <summary>
	/// Empties every static collider table, including the outer buckets, so colliders from an
	/// earlier arena no longer resolve to pickups.
	/// </summary>
	public static void PurgeColliderDictionaries() {
		worldPickupColliderDictionary.Clear();
		gunPickupColliderDictionary.Clear();
		clothingPickupColliderDictionary.Clear();
		ammoPickupColliderDictionary.Clear();
		healthPickupColliderDictionary.Clear();
		grenadePickupColliderDictionary.Clear();
		cratePickupColliderDictionary.Clear();
	}

	/// <summary>
	/// Spreads objects over 20 buckets by taking the absolute instance ID modulo 20. For example,
	/// an ID of -47 gives 47 % 20 = 7, so keys fall in the range 0 to 19.
	/// </summary>
	static int GetSegmentKey(UnityEngine.Object o) {
		return Mathf.Abs(o.GetInstanceID()) % 20;
	}

	/// <summary>
	/// Creates a bucket the first time its key is used. A collider that is already present keeps
	/// its first pickup, and later registrations of it are ignored.
	/// </summary>
	void RegisterWorldPickupCollider(Collider c, WorldPickup p) {
		int key = GetSegmentKey(c);

		if (!worldPickupColliderDictionary.ContainsKey(key)) {
			worldPickupColliderDictionary.Add(key, new Dictionary<Collider, WorldPickup>());
		}

		if (!worldPickupColliderDictionary[key].ContainsKey(c)) {
			worldPickupColliderDictionary[key].Add(c, p);
		}
	}

	/// <summary>
	/// Returns false with p set to null when no bucket exists for the collider's key. Otherwise it
	/// returns the result of the inner dictionary's TryGetValue.
	/// </summary>
	public static bool TryGetWorldPickupFromCollider(Collider c, out WorldPickup p) {
		int key = GetSegmentKey(c);
		p = null;

		if (!worldPickupColliderDictionary.ContainsKey(key))
			return false;

		return worldPickupColliderDictionary[key].TryGetValue(c, out p);
	}

	/// <summary>
	/// Unlike the world lookup, ammo colliders are kept in one flat dictionary with no buckets.
	/// </summary>
	public static bool TryGetAmmoPickupFromCollider(Collider c, out AmmoPickup p) {
		return ammoPickupColliderDictionary.TryGetValue(c, out p);
	}

	void Awake() {
		currentArena = this;
		// Footstep zones fall back to this arena's surface type.
		FootstepZone.defaultSurface = defaultSurface;

		// Camera.main is null when no enabled camera is tagged MainCamera, so the clear color is
		// set only when one exists.
		if (Camera.main != null) {
			Camera.main.backgroundColor = clearColor;
		}
	}

	public void Initialize() {
		NetworkedPlayer.Create();
	}

	public static Arena Current() {
		return currentArena;
	}

	public AIWanderLoop AiWanderLoop() {
		return aiWanderLoop;
	}

	/// <summary>
	/// Steps along the origin-to-right edge by x and along the origin-to-forward edge by y.
	/// Vector3.Lerp clamps t to 0..1, so inputs outside that range land on the edges. With right 10
	/// units along +x and forward 20 units along +z, the input (0.5, 0.5) gives origin + (5, 0,
	/// 10).
	/// </summary>
	public Vector3 NormalizedPositionToWorldPosition(Vector2 normalizedPosition) {
		Vector3 rightResult = Vector3.Lerp(Vector3.zero, right.position-origin.position, normalizedPosition.x);
		Vector3 forwardResult = Vector3.Lerp(Vector3.zero, forward.position - origin.position, normalizedPosition.y);

		return origin.position + rightResult + forwardResult;
	}

	/// <summary>
	/// Works in the reverse direction of NormalizedPositionToWorldPosition. The offset from the
	/// origin is flattened onto the XZ plane and projected onto each axis, and each projection's
	/// length is divided by that axis's length. With a 10-unit right axis, a point 5 units along it
	/// gives x = 0.5.
	/// </summary>
	public Vector2 WorldPositionToNormalizedPosition(Vector3 worldPosition) {
		Vector3 o2p = Vector3.Scale(worldPosition - origin.position, new Vector3(1f, 0f, 1f)); // flatten y

		// The axis vectors and lengths are computed on the first call and then reused, so later
		// movement of the transforms is not picked up.
		if (originToRight == Vector3.zero) {
			originToRight = right.transform.position - origin.transform.position;
		}

		if (originToForward == Vector3.zero) {
			originToForward = forward.transform.position - origin.transform.position;
		}

		if (width == 0f) {
			width = originToRight.magnitude;
		}

		if (depth == 0f) {
			depth = originToForward.magnitude;
		}

		float xProjected = Vector3.Project(o2p, originToRight).magnitude / width;
		float zProjected = Vector3.Project(o2p, originToForward).magnitude / depth;

		// A Vector3 built from two values has z = 0, and it converts implicitly to the Vector2
		// return type by keeping x and y.
		return new Vector3(xProjected,zProjected);
	}

	/// <summary>
	/// Returns false for an index outside lootAreas. Otherwise the area spawns one loot category,
	/// chosen by weighted choice over the server's weapon, clothing and consumable drop rates;
	/// weights pair with categories by their position in the arrays.
	/// </summary>
	public bool SpawnAreaLoot(int index) {
		if (index < 0 || index >= lootAreas.Length)
			return false;

		lootAreas[index].SpawnLoot(Util.WeightedChoice(
			new float[] { ServerSideSettings.CurrentSettings().weaponDropRate, ServerSideSettings.CurrentSettings().clothingDropRate, ServerSideSettings.CurrentSettings().consumableDropRate }, 
			new LootArea.LootType[] { LootArea.LootType.WEAPONS, LootArea.LootType.CLOTHING, LootArea.LootType.CONSUMABLES }
		));

		return true;
	}

	/// <summary>
	/// Spawns one random pickup at a random walkable spot. A rarity is drawn first, then a category
	/// from the extra drop rates, then a consumable kind if needed, and a gun type for ammo. The
	/// rarity is used only for weapons and clothing.
	/// </summary>
	public void SpawnExtraLoot() {
		Vector2 normalizedPosition;
		Rarity rarity = Util.WeightedChoice(
			new float[] { ServerSideSettings.CurrentSettings().extra_commonDropRate, ServerSideSettings.CurrentSettings().extra_uncommonDropRate, ServerSideSettings.CurrentSettings().extra_rareDropRate },
			new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE }
		);

		LootArea.LootType lootType = Util.WeightedChoice(
			new float[] {
				ServerSideSettings.CurrentSettings().extra_weaponDropRate, 
				ServerSideSettings.CurrentSettings().extra_clothingDropRate, 
				ServerSideSettings.CurrentSettings().extra_consumableDropRate },
			new LootArea.LootType[] { LootArea.LootType.WEAPONS, LootArea.LootType.CLOTHING, LootArea.LootType.CONSUMABLES }
		);

		switch (lootType) {
			case LootArea.LootType.WEAPONS:
				GunPickup gun = GunPickup.CreateRandom(rarity);
				// When CreateRandom returns null, nothing is dropped. The gun lands 0.5 units
				// above the walkable point and gets a random yaw. Because Random.Range(0, 2)
				// returns 0 or 1, it is also flipped 180 degrees about the forward axis half of
				// the time.
				if (gun != null)
					gun.Drop(NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out normalizedPosition) + Vector3.up * 0.5f, (Random.Range(0, 2) == 0 ? Quaternion.Euler(Vector3.forward * 180f) : Quaternion.identity) * Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)));
			break;

			case LootArea.LootType.CLOTHING:
				ClothingPickup clothing = ClothingPickup.CreateRandom(rarity);
				if (clothing != null)
					clothing.Drop(NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out normalizedPosition) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)));
			break;

			case LootArea.LootType.CONSUMABLES:
				// The values 0, 1 and 2 select the ammo, health and grenade cases, in the same
				// order as the weight array.
				switch (Util.WeightedChoice(
					new float[] { ServerSideSettings.CurrentSettings().ammoDropRate, ServerSideSettings.CurrentSettings().healthDropRate, ServerSideSettings.CurrentSettings().grenadeDropRate }, 
					new int[] { 0, 1, 2 })) {
					case 0:
						// The ammo's gun type is weighted by the SMG, shotgun and rifle drop
						// rates.
						Gun.Type gunType = Util.WeightedChoice(
							new float[] { ServerSideSettings.CurrentSettings().smgDropRate, ServerSideSettings.CurrentSettings().shotgunDropRate, ServerSideSettings.CurrentSettings().rifleDropRate },
							new Gun.Type[] { Gun.Type.SMG, Gun.Type.SHOTGUN, Gun.Type.RIFLE }
						);
						AmmoPickup ap = AmmoPickup.Create(gunType);
						if (ap != null)
							ap.Drop(NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out normalizedPosition) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)));
					break;

					case 1:
						HealthPickup hp = HealthPickup.Create();
						if (hp != null)
							hp.Drop(NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out normalizedPosition) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)));
						break;

					case 2:
						GrenadePickup gp = GrenadePickup.Create();
						if (gp != null)
							gp.Drop(NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out normalizedPosition) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)));
							break;
				}
			break;
		}

	}

	/// <summary>
	/// Each loop pass calls GunPickup.CreateDefault once, so a count of zero or less creates no
	/// guns.
	/// </summary>
	public void MakeDefaultGunPickups(int numGuns) {
		for (int i = 0; i < numGuns; i++)
			GunPickup.CreateDefault();
	}

	/// <summary>
	/// Every Register method follows the same pattern: append the pickup to this arena's list, then
	/// map each child collider in both the bucketed world table and the type table. The list
	/// accepts duplicates, while a collider already in a table keeps its first pickup.
	/// </summary>
	public void RegisterDefaultGunPickup(GunPickup gunPickup) {
		defaultGunPickups.Add(gunPickup);
		foreach (Collider c in gunPickup.GetComponentsInChildren<Collider>()) {
			RegisterWorldPickupCollider(c, gunPickup);
			if (!gunPickupColliderDictionary.ContainsKey(c))
				gunPickupColliderDictionary.Add(c, gunPickup);
		}
	}

	public void RegisterGunPickup(GunPickup gunPickup) {
		gunPickups.Add(gunPickup);
		foreach (Collider c in gunPickup.GetComponentsInChildren<Collider>()) {
			RegisterWorldPickupCollider(c, gunPickup);
			if (!gunPickupColliderDictionary.ContainsKey(c))
				gunPickupColliderDictionary.Add(c, gunPickup);
		}
	}

	public void RegisterClothingPickup(ClothingPickup clothingPickup) {
		clothingPickups.Add(clothingPickup);
		foreach (Collider c in clothingPickup.GetComponentsInChildren<Collider>()) {
			RegisterWorldPickupCollider(c, clothingPickup);
			if (!clothingPickupColliderDictionary.ContainsKey(c))
				clothingPickupColliderDictionary.Add(c, clothingPickup);
		}
	}

	public void RegisterAmmoPickup(AmmoPickup ammoPickup) {
		ammoPickups.Add(ammoPickup);
		foreach (Collider c in ammoPickup.GetComponentsInChildren<Collider>()) {
			RegisterWorldPickupCollider(c, ammoPickup);
			if (!ammoPickupColliderDictionary.ContainsKey(c))
				ammoPickupColliderDictionary.Add(c, ammoPickup);
		}
	}

	public void RegisterHealthPickup(HealthPickup healthPickup) {
		healthPickups.Add(healthPickup);
		foreach (Collider c in healthPickup.GetComponentsInChildren<Collider>()) {
			RegisterWorldPickupCollider(c, healthPickup);
			if (!healthPickupColliderDictionary.ContainsKey(c))
				healthPickupColliderDictionary.Add(c, healthPickup);
		}
	}

	public void RegisterGrenadePickup(GrenadePickup grenadePickup) {
		grenadePickups.Add(grenadePickup);
		foreach (Collider c in grenadePickup.GetComponentsInChildren<Collider>()) {
			RegisterWorldPickupCollider(c, grenadePickup);
			if (!grenadePickupColliderDictionary.ContainsKey(c))
				grenadePickupColliderDictionary.Add(c, grenadePickup);
		}
	}

	/// <summary>
	/// Crates are registered the same way, so their colliders also resolve through
	/// TryGetWorldPickupFromCollider.
	/// </summary>
	public void RegisterCratePickup(CratePickup cratePickup) {
		cratePickups.Add(cratePickup);
		foreach (Collider c in cratePickup.GetComponentsInChildren<Collider>()) {
			RegisterWorldPickupCollider(c, cratePickup);
			if (!cratePickupColliderDictionary.ContainsKey(c))
				cratePickupColliderDictionary.Add(c, cratePickup);
		}
	}

	/// <summary>
	/// Only the master client acts on the drop RPCs. It finds the first hidden pickup with the
	/// given Photon view ID and drops it at the given pose; visible pickups and IDs with no match
	/// are ignored.
	/// </summary>
	[PunRPC]
	protected void DropGunPickup(Vector3 position, Quaternion orientation, int pickupId) {
		if (!PhotonNetwork.isMasterClient)
			return;

		// Negative IDs are rejected before either list is searched.
		if (pickupId < 0)
			return;
		
		foreach (GunPickup g in gunPickups) {
			if (g.IsHidden() && g.photonView.viewID == pickupId) {
				g.Drop(position, orientation);
				return;
			}
		}

		// Default guns are checked only when no regular gun pickup matched.
		foreach (GunPickup g in defaultGunPickups) {
			if (g.IsHidden() && g.photonView.viewID == pickupId) {
				g.Drop(position, orientation);
				return;
			}
		}
	}

	[PunRPC]
	protected void DropClothingPickup(Vector3 position, Quaternion orientation, int pickupId) {
		if (!PhotonNetwork.isMasterClient)
			return;

		foreach (ClothingPickup c in clothingPickups) {
			if (c.IsHidden() && c.photonView.viewID == pickupId) {
				c.Drop(position, orientation);
				return;
			}
		}
	}

	[PunRPC]
	protected void DropAmmoPickup(Vector3 position, Quaternion orientation, int pickupId) {
		if (!PhotonNetwork.isMasterClient)
			return;

		foreach (AmmoPickup a in ammoPickups) {
			if (a.IsHidden() && a.photonView.viewID == pickupId) {
				a.Drop(position, orientation);
				return;
			}
		}
	}

	/// <summary>
	/// Works like the drop RPCs, except that the matching hidden ammo pickup is placed in the crate
	/// with view ID crateId, at the given position.
	/// </summary>
	[PunRPC]
	protected void CrateAmmoPickup(int pickupId, int crateId, Vector3 position) {
		if (!PhotonNetwork.isMasterClient)
			return;

		foreach (AmmoPickup a in ammoPickups) {
			if (a.IsHidden() && a.photonView.viewID == pickupId) {
				a.Crate(crateId, position);
				return;
			}
		}
	}

	[PunRPC]
	protected void DropHealthPickup(Vector3 position, Quaternion orientation, int pickupId) {
		if (!PhotonNetwork.isMasterClient)
			return;

		foreach (HealthPickup h in healthPickups) {
			if (h.IsHidden() && h.photonView.viewID == pickupId) {
				h.Drop(position, orientation);
				return;
			}
		}
	}

	[PunRPC]
	protected void DropGrenadePickup(Vector3 position, Quaternion orientation, int pickupId) {
		if (!PhotonNetwork.isMasterClient)
			return;

		foreach (GrenadePickup g in grenadePickups) {
			if (g.IsHidden() && g.photonView.viewID == pickupId) {
				g.Drop(position, orientation);
				return;
			}
		}
	}

	[PunRPC]
	protected void DropCratePickup(Vector3 position, Quaternion orientation, int pickupId) {
		if (!PhotonNetwork.isMasterClient)
			return;

		foreach (CratePickup c in cratePickups) {
			if (c.IsHidden() && c.photonView.viewID == pickupId) {
				c.Drop(position, orientation);
				return;
			}
		}
	}

	/// <summary>
	/// Runs on any client that receives it, with no master check. The pooled explosion is shown
	/// only when PlayAreaWall's ArCullTest passes for the position, but the sound plays either way.
	/// A missing prefab skips both.
	/// </summary>
	[PunRPC]
	protected void DoGrenadeEffect(Vector3 position) {
		if (grenadePrefab == null)
			return;

		if(PlayAreaWall.Instance().ArCullTest(position))
		{
			GameObject bomb = ObjectPoolManager.CreatePooled(grenadePrefab, position, Quaternion.identity);
		
			// The explosion goes back to the pool after 1 second; the splash in DoGrenadeSplash
			// stays for 3 seconds.
			StartCoroutine(WaitThenDestroyPooled(bomb, 1f));
		}
        

		SoundManager.PlaySoundAt(GameSound.Gameplay_Grenade_Explode, position, 1f);
	}

	[PunRPC]
	protected void DoGrenadeSplash(Vector3 position) {
		if (grenadeSplashPrefab == null)
			return;

		if (PlayAreaWall.Instance().ArCullTest(position))
		{
			GameObject splash = ObjectPoolManager.CreatePooled(grenadeSplashPrefab, position, Quaternion.identity);

			StartCoroutine(WaitThenDestroyPooled(splash, 3f));
		}
		
		SoundManager.PlaySoundAt(GameSound.Gameplay_Grenade_Splash, position, 1f);
	}

	/// <summary>
	/// Returns the object to the pool after waitTime seconds. WaitForSeconds counts scaled game
	/// time, so the delay follows Time.timeScale.
	/// </summary>
	IEnumerator WaitThenDestroyPooled(GameObject pooledObject, float waitTime) {
		yield return new WaitForSeconds(waitTime);

		ObjectPoolManager.DestroyPooled(pooledObject);
	}

	/// <summary>
	/// Master client only. The JSON is parsed into a gun descriptor, marked as a reward, and
	/// dropped at a random walkable spot with the same flip and yaw as random guns. A PickUp RPC to
	/// the master client then gives it to recipientId. A null descriptor skips all of this.
	/// </summary>
	[PunRPC]
	protected void GiveBonusGun(string descriptorJson, int recipientId) {
		if (!PhotonNetwork.isMasterClient)
			return;

		Gun.GunDescriptor descriptor = JsonUtility.FromJson<Gun.GunDescriptor>(descriptorJson);
		if (descriptor != null) {
			descriptor.isReward = true;

			Vector2 normalizedPosition;
			GunPickup gun = GunPickup.CreateFromDescriptor(descriptor);
			gun.Drop(NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out normalizedPosition) + Vector3.up * 0.5f, (Random.Range(0, 2) == 0 ? Quaternion.Euler(Vector3.forward * 180f) : Quaternion.identity) * Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)));

			gun.photonView.RPC("PickUp", PhotonTargets.MasterClient, recipientId);
		}
	}

	/// <summary>
	/// Master client only, and only when a PhotonView with recipientId exists. The crate is dropped
	/// at a random walkable spot and hidden at once, and then the recipient's RegisterCrate RPC
	/// tells every client the crate's view ID.
	/// </summary>
	[PunRPC]
	protected void MakeCrate(int recipientId) {
		if (!PhotonNetwork.isMasterClient)
			return;

		PhotonView recipient = PhotonView.Find(recipientId);

		if (recipient == null)
			return;

		Vector2 normalizedPosition;
		CratePickup crate = CratePickup.Create();
		crate.Drop(NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out normalizedPosition) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)));

		crate.Hide();

		recipient.RPC("RegisterCrate", PhotonTargets.All, crate.photonView.viewID);
	}

	/// <summary>
	/// Debug aid that samples a 151 by 151 grid of walkable positions (x and z from 0 to 150
	/// inclusive, 22,801 points) and draws an X at each one. An X is green when the navmesh path to
	/// the arena centre is complete, and red when the calculation fails or the path is partial or
	/// invalid. Lines stay for 500 seconds and show in the Scene view, or in the Game view with
	/// gizmos on.
	/// </summary>
	public void TestReachability() {
		Vector3 center = this.NormalizedPositionToWorldPosition(new Vector2(0.5f, 0.5f));
		Vector3 pointOfInterest;
		NavMeshPath path = new NavMeshPath();
		Vector2 npos;

		float scale = 0.5f;

		for (int x = 0; x <= 150; x++) {
			for (int z = 0; z <= 150; z++) {
				pointOfInterest = this.NormalizedPositionToWalkablePosition(new Vector2(x / 150f, z / 150f), out npos);

				// An area mask of -1 sets every bit, so all navmesh areas are allowed.
				if (!NavMesh.CalculatePath(pointOfInterest, center, -1, path)) {
					Debug.DrawLine(pointOfInterest + (Vector3.left + Vector3.back) * scale,
						pointOfInterest + (Vector3.right + Vector3.forward) * scale,
						Color.red, 500f);

					Debug.DrawLine(pointOfInterest + (Vector3.left + Vector3.forward) * scale,
						pointOfInterest + (Vector3.right + Vector3.back) * scale,
						Color.red, 500f);
				} else {
					Debug.DrawLine(pointOfInterest + (Vector3.left + Vector3.back) * scale,
						pointOfInterest + (Vector3.right + Vector3.forward) * scale,
						path.status == NavMeshPathStatus.PathComplete ? Color.green : Color.red, 500f);

					Debug.DrawLine(pointOfInterest + (Vector3.left + Vector3.forward) * scale,
						pointOfInterest + (Vector3.right + Vector3.back) * scale,
						path.status == NavMeshPathStatus.PathComplete ? Color.green : Color.red, 500f);
				}
			}
		}
	}

}
