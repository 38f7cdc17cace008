using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player in the arena, human or bot. The owner moves it, aims and fires, takes damage and dies;
/// every client runs its guns from the same RPCs, so ammo counts stay alike. Health is a fraction
/// from 0 to 1 (damage is out of 100).
/// </summary>
public class NetworkedPlayer : Photon.PunBehaviour
{
	public static NetworkedPlayer myPlayer;
	public static int myTeam = -1;
	public static NetworkedPlayer observerPlayer;
	public static Transform observerTransform;
	public static Dictionary<PhotonView, NetworkedPlayer> photonViewDictionary = new Dictionary<PhotonView, NetworkedPlayer>();

	private static Vector3 mySpawnPosition;
	private static bool mySpawnPositionSet;
	private static List<NetworkedPlayer> myTeammates = new List<NetworkedPlayer>();
	private const string prefabPath = "Prefabs/Player";
	private const float fullTilt = 44f / 500f;

	public FireEffect fireEffect;
	[SerializeField]
	private Transform model;
	[SerializeField]
	private Vector3 cameraOffset = new Vector3(0, 14, -9);
	public float runSpeed = 5f;
	public float walkSpeed = 3f;
	[SerializeField]
	protected float range = 12f;
	[SerializeField]
	protected float dmgFalloff = 0.2f;

	[NonSerialized]
	public Body body;
	[NonSerialized]
	public Collider[] colliders;
	[NonSerialized]
	public string headId;
	[NonSerialized]
	public bool isDead, hasSpawned, aimingUp;
	[NonSerialized]
	public int team = -1;
	[NonSerialized]
	public float modifiedRunSpeed, speedMultiplier = 1f, visibilityMultiplier = 1f, healthTarget = 1f;
	[NonSerialized]
	public int grenades, healthPacks, smgAmmo, shotgunAmmo, rifleAmmo;
	[NonSerialized]
	public float armorStat, speedStat, visibilityStat, capacityStat, healthStat, grenadeStat;
	[NonSerialized]
	public Gun.GunDescriptor pistolDescriptor, smgDescriptor, shotgunDescriptor, rifleDescriptor, currentGunDescriptor;

	protected float avgDmg;
	protected int lastArea;
	protected float lastAim;
	protected Vector3 moveVelocity, lastPos, moveDirection, targetLegDirection;

	private Vector3 spawnPosition;
	private bool spawnPositionSet;
	private bool female;
	private int crateId = -1;
	private float healRemaining;
	private Quaternion aimRotation = Quaternion.identity;
	private Vector3 syncedPosition;
	private Quaternion syncedRotation = Quaternion.identity;
	private Animator animator;
	private AnimationState animState = (AnimationState)(-1);
	private bool registeredAsTeammate, teamSpawnShown;
	private Dictionary<Clothing.Type, Clothing.ClothingComboDescriptor> armor = new Dictionary<Clothing.Type, Clothing.ClothingComboDescriptor>();
	private List<WorldPickup> compared = new List<WorldPickup>();
	private List<int> ammoPickupIds = new List<int>();

	/// <summary>
	/// This client's own player, dressed as the character menu left it.
	/// </summary>
	public static NetworkedPlayer Create()
	{
		GameObject go = PhotonNetwork.Instantiate(prefabPath, Vector3.zero, Quaternion.identity, 0);
		NetworkedPlayer player = go.GetComponent<NetworkedPlayer>();
		player.fireEffect.isAuthority = true;
		myTeammates.Clear();
		myTeam = player.team = PhotonNetwork.player.ID;

		PlayerSetupInfo playerSetupInfo = new PlayerSetupInfo();
		playerSetupInfo.headId = Head.SelectedHeadId();
		List<string> baseClothingIds = new List<string>();
		foreach (Clothing.Type type in new Clothing.Type[] { Clothing.Type.HAT, Clothing.Type.SHIRT, Clothing.Type.PANTS, Clothing.Type.SHOES })
		{
			string clothingId = Clothing.SelectedClothingId(type);
			if (!string.IsNullOrEmpty(clothingId))
			{
				baseClothingIds.Add(clothingId);
			}
		}
		playerSetupInfo.baseClothingIds = baseClothingIds.ToArray();
		playerSetupInfo.name = PlayerPrefs.GetString("playerName");
		player.photonView.RPC("SetUpPlayer", PhotonTargets.AllBuffered, JsonUtility.ToJson(playerSetupInfo), false);
		MatchManager.Instance().photonView.RPC("UpdateMatchScoreboard", PhotonTargets.AllBuffered, (int)ScoreboardOp.UpdateScores, PhotonNetwork.player, -1, myTeam, 0, 0);
		player.MakeCrate();
		return player;
	}

	public static void SetObserver(NetworkedPlayer player)
	{
		observerPlayer = player;
		observerTransform = player != null ? player.transform : null;
	}

	public static void SetMySpawnPosition(Vector3 position)
	{
		mySpawnPosition = position;
		mySpawnPositionSet = true;
	}

	public static bool TryGetFromPhotonView(PhotonView view, out NetworkedPlayer player)
	{
		return photonViewDictionary.TryGetValue(view, out player);
	}

	protected virtual void Awake()
	{
		modifiedRunSpeed = runSpeed;
		DontDestroyOnLoad(gameObject);
		Hide();
		photonViewDictionary[photonView] = this;
		if (photonView.isMine)
		{
			myPlayer = this;
			mySpawnPositionSet = false;
			SetObserver(this);
		}
	}

	void Start()
	{
		MatchManager.Instance().AddNetworkedPlayer(this);
	}

	protected virtual void OnDestroy()
	{
		if (ColliderDictionaryManager.Instance != null)
		{
			foreach (Collider c in colliders)
			{
				ColliderDictionaryManager.Instance.Deregister<NetworkedPlayer>(c);
			}
		}
		if (photonView != null)
		{
			photonViewDictionary.Remove(photonView);
		}
	}

	/// <summary>
	/// Until it spawns (and once dead) the player has no model and no colliders.
	/// </summary>
	public void Hide()
	{
		colliders = GetComponentsInChildren<Collider>(true);
		foreach (Collider c in colliders)
		{
			c.enabled = false;
		}
		model.gameObject.SetActive(false);
	}

	private void Show()
	{
		foreach (Collider c in colliders)
		{
			c.enabled = true;
			ColliderDictionaryManager.Instance.Register<NetworkedPlayer>(c, this);
		}
		model.gameObject.SetActive(true);
	}

	/// <summary>
	/// Builds the body from the head and base clothes, names the player and arms it with the pistol.
	/// </summary>
	[PunRPC]
	protected void SetUpPlayer(string playerSetupJson, bool alive)
	{
		PlayerSetupInfo playerSetupInfo = JsonUtility.FromJson<PlayerSetupInfo>(playerSetupJson);
		headId = playerSetupInfo.headId;
		name = playerSetupInfo.name;
		if (this is AIPlayer)
		{
			((AIPlayer)this).fakeName = playerSetupInfo.name;
			team = photonView.viewID;
		}
		if (body == null && PrefabFactory.Instance() != null)
		{
			Head head = Head.Create(headId);
			female = !head.male;
			body = Body.Create(head.male);
			body.transform.SetParent(model, false);
			body.RigHead(head);
			body.RigAimUpPivot();
			animator = body.GetComponent<Animator>();
			foreach (string clothingId in playerSetupInfo.baseClothingIds)
			{
				body.RigClothing(PrefabFactory.Instance().CreateClothingPrefab(clothingId).GetComponent<Clothing>(), false);
			}
			fireEffect.transform.SetParent(body.bodyPivot, false);
		}
		if (pistolDescriptor == null)
		{
			pistolDescriptor = Gun.DefaultDescriptor();
		}
		SwitchGun((int)(currentGunDescriptor != null ? currentGunDescriptor.type : Gun.Type.PISTOL));
		if (alive)
		{
			hasSpawned = true;
			Show();
		}
	}

	public void SetSpawnPosition(Vector3 position)
	{
		spawnPosition = position;
		spawnPositionSet = true;
	}

	[PunRPC]
	protected void DoSpawn()
	{
		Spawn();
	}

	/// <summary>
	/// The owner puts the player at its spawn position: the one set for it, else (for this client's
	/// player) a free spawn point, else a random walkable spot. A bonus gun won before the match
	/// is handed over now.
	/// </summary>
	protected virtual void Spawn()
	{
		if (this == myPlayer && mySpawnPositionSet)
		{
			SetSpawnPosition(mySpawnPosition);
		}
		if (!spawnPositionSet && this == myPlayer)
		{
			foreach (SpawnPoint spawnPoint in FindObjectsOfType<SpawnPoint>())
			{
				if (spawnPoint.Reserve())
				{
					spawnPoint.DoSpawn();
					SetSpawnPosition(spawnPoint.transform.position);
					break;
				}
			}
		}
		if (!spawnPositionSet)
		{
			Vector2 mapPos;
			SetSpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.value, UnityEngine.Random.value), out mapPos));
		}
		transform.position = syncedPosition = lastPos = spawnPosition;
		photonView.RPC("Spawned", PhotonTargets.All, spawnPosition);

		if (this == myPlayer)
		{
			UIManager.Instance().HideStartPanel();
			FollowPlayer.Instance().SetPlayer(this);
			SetObserver(this);
			UIManager.Instance().DidGetWeapon(Gun.DefaultDescriptor(), false, true);
			UIManager.Instance().UpdateHealthPacks(healthPacks, HealthPackCapacity());
			UIManager.Instance().UpdateGrenades(grenades, GrenadeCapacity());
			if (PlayerPrefs.HasKey("StartBonusDescriptor"))
			{
				Arena.Current().photonView.RPC("GiveBonusGun", PhotonTargets.MasterClient, PlayerPrefs.GetString("StartBonusDescriptor"), photonView.viewID);
				PlayerPrefs.DeleteKey("StartBonusDescriptor");
			}
		}
	}

	[PunRPC]
	protected void Spawned(Vector3 position)
	{
		transform.position = syncedPosition = lastPos = position;
		hasSpawned = true;
		healthTarget = 1f;
		Show();
	}

	public bool IsAlive()
	{
		return hasSpawned && !isDead;
	}

	protected virtual void Update()
	{
		TryRegisterAsMyTeammate();
		TryShowTeamSpawn();

		if (!IsAlive())
		{
			return;
		}

		if (photonView.isMine)
		{
			avgDmg = Mathf.MoveTowards(avgDmg, 0, dmgFalloff * Time.deltaTime);
			UpdateRunSpeed();
			ProcessPlayArea();
			StickMovement();
			ProcessHealth();
		}
		else
		{
			SyncedMovement();
		}
		PosePlayer();
		AimUpOrDown();
	}

	/// <summary>
	/// The move stick walks the player, at full speed with the stick at full tilt; solid things
	/// (layer 10) stop it. The aim stick turns it and fires for as long as it is held.
	/// </summary>
	private void StickMovement()
	{
		Vector2 move = InputManager2.MoveInput2();
		Vector2 aim = InputManager2.AttackInput2();
		Vector3 direction = new Vector3(move.x, 0, move.y).normalized;
		moveVelocity = direction * Mathf.Clamp01(move.magnitude / fullTilt) * RunSpeed() * speedMultiplier;
		Vector3 step = moveVelocity * Time.deltaTime;
		if (step != Vector3.zero && !Physics.Raycast(transform.position + Vector3.up * 0.5f, direction, step.magnitude + 0.3f, 1 << 10))
		{
			transform.position += step;
			if (TutorialManager.Current() != null)
			{
				TutorialManager.Current().PlayerMoved(step.magnitude);
			}
		}

		if (aim != Vector2.zero)
		{
			aimRotation = Quaternion.LookRotation(new Vector3(aim.x, 0, aim.y));
			lastAim = Time.time;
			if (!fireEffect.IsPlaying())
			{
				photonView.RPC("StartFireEffect", PhotonTargets.All);
			}
			if (TutorialManager.Current() != null)
			{
				TutorialManager.Current().PlayerShot(Time.deltaTime);
			}
		}
		else
		{
			if (fireEffect.IsPlaying())
			{
				photonView.RPC("StopFireEffect", PhotonTargets.All);
			}
			if (direction != Vector3.zero)
			{
				aimRotation = Quaternion.LookRotation(direction);
			}
		}
	}

	public void SyncedMovement()
	{
		transform.position = Vector3.Lerp(transform.position, syncedPosition, 10 * Time.deltaTime);
		aimRotation = Quaternion.Slerp(aimRotation, syncedRotation, 10 * Time.deltaTime);
	}

	protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(transform.position);
			stream.SendNext(body != null && body.bodyPivot != null ? body.bodyPivot.rotation : aimRotation);
			stream.SendNext(healthTarget);
		}
		else
		{
			syncedPosition = (Vector3)stream.ReceiveNext();
			syncedRotation = (Quaternion)stream.ReceiveNext();
			healthTarget = (float)stream.ReceiveNext();
		}
	}

	/// <summary>
	/// Turns the body and gun to the aim, points the legs along the walk and picks the animation.
	/// </summary>
	protected virtual void PosePlayer()
	{
		Vector3 velocity = transform.position - lastPos;
		velocity.y = 0;
		if (velocity.magnitude < 0.01f)
		{
			velocity = Vector3.zero;
		}
		moveDirection = Vector3.Lerp(moveDirection, velocity, .2f);
		fireEffect.transform.rotation = aimRotation;
		if (body != null && body.bodyPivot != null)
		{
			body.bodyPivot.rotation = aimRotation;
		}
		Vector3 forward = aimRotation * Vector3.forward;
		if (velocity != Vector3.zero)
		{
			targetLegDirection = ComputeLegDirection(moveDirection, forward);
		}
		else
		{
			AnimTransition(fireEffect.IsPlaying() ? AnimationState.IDLE_SHOOT : AnimationState.IDLE);
			targetLegDirection = forward;
		}
		if (body != null && body.legsPivot != null)
		{
			body.legsPivot.forward = Vector3.MoveTowards(body.legsPivot.forward, targetLegDirection, 40 * Time.deltaTime);
		}
		lastPos = transform.position;
	}

	/// <summary>
	/// Legs follow the walk, or face away from it when walking backwards (more than 110 degrees
	/// from where the body faces).
	/// </summary>
	public Vector3 ComputeLegDirection(Vector3 moveDirection, Vector3 bodyForward)
	{
		AnimTransition(fireEffect.IsPlaying() ? AnimationState.RUN_SHOOT : AnimationState.RUN);
		Vector3 legs = new Vector3(moveDirection.x, 0, moveDirection.z).normalized;
		return Vector3.Angle(legs, bodyForward) > 110f ? -legs : legs;
	}

	/// <summary>
	/// The gun points up when the player has neither fired nor aimed for 2 seconds; it must come
	/// down (FireEffect waits for it) before the next shot.
	/// </summary>
	public void AimUpOrDown()
	{
		bool up = !fireEffect.IsPlaying() && Time.time > lastAim + 2f;
		if (up != aimingUp && body != null)
		{
			if (up)
			{
				body.AimUp();
			}
			else
			{
				body.AimDown();
			}
		}
		aimingUp = up;
	}

	public void AnimTransition(AnimationState state)
	{
		if (state == animState)
		{
			return;
		}
		animState = state;
		if (animator != null)
		{
			animator.SetTrigger(state.ToString());
		}
	}

	public void ResumeAnimations()
	{
		AnimationState state = animState;
		animState = (AnimationState)(-1);
		AnimTransition(state);
	}

	[PunRPC]
	protected void PickupGunAnim()
	{
		if (animator != null)
		{
			animator.SetBool("PickingUp", true);
			animator.SetTrigger("PickupGun");
		}
	}

	[PunRPC]
	protected void PickupOtherAnim()
	{
		if (animator != null)
		{
			animator.SetBool("PickingUp", true);
			animator.SetTrigger("PickupOther");
		}
	}

	public Vector3 CameraOffset()
	{
		return cameraOffset * visibilityMultiplier;
	}

	public bool IsFemale()
	{
		return female;
	}

	public int AiPhotonViewId()
	{
		return this is AIPlayer ? photonView.viewID : -1;
	}

	/// <summary>
	/// Only team games have teammates; a player is its own teammate there.
	/// </summary>
	public bool IsTeammate(NetworkedPlayer other)
	{
		return other != null && MatchManager.Instance().gameType != GameType.SOLO && team >= 0 && other.team == team;
	}

	public virtual void InformOfAttackedTeammate(NetworkedPlayer attacker)
	{
	}

	public void TryRegisterAsMyTeammate()
	{
		if (registeredAsTeammate || myTeam < 0 || team != myTeam || MatchManager.Instance().gameType == GameType.SOLO)
		{
			return;
		}
		registeredAsTeammate = true;
		myTeammates.Add(this);
		UIManager.Instance().PopulateTeammateUI(myTeammates);
	}

	/// <summary>
	/// A teammate's spawn shows on the spawn map until it has spawned.
	/// </summary>
	public void TryShowTeamSpawn()
	{
		int index = myTeammates.IndexOf(this);
		if (index < 0 || !spawnPositionSet || teamSpawnShown == !hasSpawned)
		{
			return;
		}
		teamSpawnShown = !hasSpawned;
		if (teamSpawnShown)
		{
			UIManager.Instance().ShowTeamSpawn(index, spawnPosition, name);
		}
		else
		{
			UIManager.Instance().HideTeamSpawn(index);
		}
	}

	//=================================== Speed, health, damage ===================================

	public void UpdateRunSpeed()
	{
		float level = this == myPlayer ? GameController.speedLevel : 0;
		modifiedRunSpeed = runSpeed * (1f + 0.05f * (speedStat + level));
	}

	public float RunSpeed()
	{
		return modifiedRunSpeed;
	}

	/// <summary>
	/// Outside the play area the wall takes its stage's share of health each second, armour or not;
	/// when nothing is left the player dies by the wall.
	/// </summary>
	public void ProcessPlayArea()
	{
		float damage, volume;
		PlayAreaWall.DamageAndVolume(transform.position, out damage, out volume);
		if (damage <= 0)
		{
			return;
		}
		healthTarget -= damage * Time.deltaTime;
		if (healthTarget <= 0)
		{
			healthTarget = 0;
			UIManager.Instance().photonView.RPC("ReportBoundsDeath", PhotonTargets.All, name);
			photonView.RPC("Die", PhotonTargets.All, Vector3.up, 0f);
		}
	}

	/// <summary>
	/// A health pack heals half of full health over 2 seconds.
	/// </summary>
	public void ProcessHealth()
	{
		if (healRemaining > 0)
		{
			float heal = Mathf.Min(healRemaining, 0.25f * Time.deltaTime);
			healRemaining -= heal;
			healthTarget = Mathf.Min(1f, healthTarget + heal);
		}
	}

	public bool UseHealthPack()
	{
		if (!IsAlive() || healthPacks <= 0 || healthTarget >= 1f)
		{
			return false;
		}
		healthPacks--;
		healRemaining += 0.5f;
		if (body != null)
		{
			body.PlayHealingSound();
		}
		if (this == myPlayer)
		{
			UIManager.Instance().DidChangeHealthPickups(healthPacks);
			UIManager.Instance().UpdateHealthPacks(healthPacks, HealthPackCapacity());
		}
		return true;
	}

	/// <summary>
	/// Runs on the owner. Armour (clothing plus this client's armour upgrade) divides the damage: 10
	/// points of armour halve it. At no health the shooter is credited with the kill and the player
	/// dies on every client.
	/// </summary>
	[PunRPC]
	protected virtual void HitCheck(float damage, Vector3 hitPosition, Vector3 hitDirection, int shooterId, int shooterAiPhotonViewId, double hitTime, double timeStamp)
	{
		if (!photonView.isMine || !IsAlive())
		{
			return;
		}
		float armorPoints = armorStat + (this == myPlayer ? GameController.armorLevel : 0);
		float dealt = damage / (1f + armorPoints * 0.1f) / 100f;
		healthTarget -= dealt;
		avgDmg += dealt;
		if (body != null)
		{
			body.TakeDamage(damage, hitDirection);
		}
		if (this == myPlayer)
		{
			UIManager.Instance().ShakeCamera(0.2f, 0.2f);
		}

		PhotonView shooterView = PhotonView.Find(shooterId);
		NetworkedPlayer shooter = null;
		if (shooterView != null)
		{
			TryGetFromPhotonView(shooterView, out shooter);
		}
		if (shooter != null)
		{
			foreach (NetworkedPlayer mate in MatchManager.Instance().NetworkedPlayers())
			{
				if (mate != this && IsTeammate(mate))
				{
					mate.InformOfAttackedTeammate(shooter);
				}
			}
		}

		if (healthTarget <= 0)
		{
			healthTarget = 0;
			if (shooter != null)
			{
				MatchManager.Instance().photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, shooterView.owner != null ? shooterView.owner : PhotonNetwork.masterClient, shooterAiPhotonViewId, shooter.team, 1, 0);
				UIManager.Instance().photonView.RPC("ReportKill", PhotonTargets.All, shooter.name, name);
				if (shooter == myPlayer)
				{
					KillCaptureCamera.Capture(shooter.transform.position, transform.position, true);
				}
			}
			photonView.RPC("Die", PhotonTargets.All, hitDirection, damage);
		}
	}

	/// <summary>
	/// The owner takes the player off the scoreboard; every client stops its gun and hides it.
	/// </summary>
	[PunRPC]
	protected void Die(Vector3 direction, float force)
	{
		if (isDead)
		{
			return;
		}
		isDead = true;
		healthTarget = 0;
		if (photonView.isMine)
		{
			MatchManager.Instance().photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.Remove, photonView.owner != null ? photonView.owner : PhotonNetwork.masterClient, AiPhotonViewId(), team, 0, 1);
			// The guns and ammo it carried go into its crate, and the crate drops where it died.
			foreach (Gun.Type type in new Gun.Type[] { Gun.Type.PISTOL, Gun.Type.SMG, Gun.Type.SHOTGUN, Gun.Type.RIFLE })
			{
				if (Descriptor(type) != null)
				{
					PhotonView.Find(crateId).RPC("AddPickup", PhotonTargets.All, Descriptor(type).worldCounterpartId);
				}
			}
			foreach (int ammoPickupId in ammoPickupIds)
			{
				Arena.Current().photonView.RPC("CrateAmmoPickup", PhotonTargets.MasterClient, ammoPickupId, crateId, transform.position + Vector3.up * 0.5f);
			}
			Arena.Current().photonView.RPC("DropCratePickup", PhotonTargets.MasterClient, transform.position + Vector3.up * 0.5f, Quaternion.identity, crateId);
		}
		if (this is AIPlayer)
		{
			((AIPlayer)this).DoDie();
		}
		DieStuff(true);
	}

	protected virtual void DieStuff(bool destroy = false)
	{
		if (fireEffect.IsPlaying())
		{
			fireEffect.StopEffect();
		}
		Hide();
	}

	//======================================== Guns and ammo ========================================

	[PunRPC]
	protected void StartFireEffect()
	{
		fireEffect.StartEffect();
		if (body != null)
		{
			body.ShowShootingHead();
		}
	}

	[PunRPC]
	protected void StopFireEffect()
	{
		fireEffect.StopEffect();
		if (body != null)
		{
			body.ShowNormalHead();
		}
	}

	private Gun.GunDescriptor Descriptor(Gun.Type type)
	{
		switch (type)
		{
			case Gun.Type.PISTOL:
				return pistolDescriptor;
			case Gun.Type.SMG:
				return smgDescriptor;
			case Gun.Type.SHOTGUN:
				return shotgunDescriptor;
			case Gun.Type.RIFLE:
				return rifleDescriptor;
		}
		return null;
	}

	private int Ammo(Gun.Type type)
	{
		switch (type)
		{
			case Gun.Type.SMG:
				return smgAmmo;
			case Gun.Type.SHOTGUN:
				return shotgunAmmo;
			case Gun.Type.RIFLE:
				return rifleAmmo;
		}
		return 0;
	}

	private void SetAmmo(Gun.Type type, int ammo)
	{
		switch (type)
		{
			case Gun.Type.SMG:
				smgAmmo = ammo;
				break;
			case Gun.Type.SHOTGUN:
				shotgunAmmo = ammo;
				break;
			case Gun.Type.RIFLE:
				rifleAmmo = ammo;
				break;
		}
		if (this == myPlayer && Descriptor(type) != null)
		{
			UIManager.Instance().UpdateAmmo(type, ammo, Descriptor(type).capacity, BonusCapacity(type));
		}
	}

	/// <summary>
	/// Backpacks and this client's ammo upgrade add a tenth of the gun's capacity a point.
	/// </summary>
	private int BonusCapacity(Gun.Type type)
	{
		float level = this == myPlayer ? GameController.ammoLevel : 0;
		return Descriptor(type) == null ? 0 : Mathf.RoundToInt(Descriptor(type).capacity * 0.1f * (capacityStat + level));
	}

	private int AmmoCapacity(Gun.Type type)
	{
		return Descriptor(type) == null ? 0 : Descriptor(type).capacity + BonusCapacity(type);
	}

	/// <summary>
	/// The pistol never runs dry.
	/// </summary>
	public bool SpendAmmo(Gun.Type type)
	{
		if (type == Gun.Type.PISTOL)
		{
			return true;
		}
		if (Ammo(type) <= 0)
		{
			return false;
		}
		SetAmmo(type, Ammo(type) - 1);
		return true;
	}

	public void SwitchToGun(Gun.Type type)
	{
		if (Descriptor(type) != null)
		{
			photonView.RPC("SwitchGun", PhotonTargets.All, (int)type);
		}
	}

	/// <summary>
	/// Out of ammo: the best other gun that has some, else the pistol.
	/// </summary>
	public void TrySwitchGun()
	{
		foreach (Gun.Type type in new Gun.Type[] { Gun.Type.RIFLE, Gun.Type.SMG, Gun.Type.SHOTGUN })
		{
			if (Descriptor(type) != null && Ammo(type) > 0 && currentGunDescriptor != Descriptor(type))
			{
				SwitchToGun(type);
				return;
			}
		}
		SwitchToGun(Gun.Type.PISTOL);
	}

	[PunRPC]
	protected void SwitchGun(int type)
	{
		currentGunDescriptor = Descriptor((Gun.Type)type);
		fireEffect.SetGunDescriptor(currentGunDescriptor);
		fireEffect.SetAttackOrigin(fireEffect.transform);
		if (body != null)
		{
			Gun gun = Gun.CreateFromDescriptor(currentGunDescriptor);
			if (gun != null)
			{
				body.RigGun(gun);
				if (body.attackTransform != null)
				{
					fireEffect.SetAttackOrigin(body.attackTransform);
				}
			}
		}
		if (this == myPlayer)
		{
			UIManager.Instance().HighlightWeapon((Gun.Type)type);
		}
	}

	/// <summary>
	/// A gun from a pickup: it replaces the one of its type and comes loaded to its capacity.
	/// </summary>
	[PunRPC]
	protected void EquipGunWithDescriptor(string descriptorJson)
	{
		Gun.GunDescriptor descriptor = JsonUtility.FromJson<Gun.GunDescriptor>(descriptorJson);
		Gun.Type type = descriptor.type;
		bool alreadyCarrying = Descriptor(type) != null;
		// The gun it replaces drops back into the world where the player stands.
		if (alreadyCarrying && photonView.isMine)
		{
			Arena.Current().photonView.RPC("DropGunPickup", PhotonTargets.MasterClient, transform.position + Vector3.up * 0.5f, Quaternion.identity, Descriptor(type).worldCounterpartId);
		}
		switch (type)
		{
			case Gun.Type.PISTOL:
				pistolDescriptor = descriptor;
				break;
			case Gun.Type.SMG:
				smgDescriptor = descriptor;
				break;
			case Gun.Type.SHOTGUN:
				shotgunDescriptor = descriptor;
				break;
			case Gun.Type.RIFLE:
				rifleDescriptor = descriptor;
				break;
		}
		SetAmmo(type, Mathf.Min(AmmoCapacity(type), Mathf.Max(Ammo(type), descriptor.capacity)));
		if (currentGunDescriptor != null && currentGunDescriptor.type == type)
		{
			SwitchGun((int)type);
		}
		if (this == myPlayer)
		{
			UIManager.Instance().DidGetWeapon(descriptor, alreadyCarrying, true);
			if (type == Gun.Type.SMG && TutorialManager.Current() != null)
			{
				TutorialManager.Current().PlayerPickedUpSMG();
			}
		}
	}

	/// <summary>
	/// Asks the master for the pickup while this gun type has room for more ammo.
	/// </summary>
	public void TryGetAmmo(AmmoPickup pickup)
	{
		if (Ammo(pickup.ammoType) < AmmoCapacity(pickup.ammoType))
		{
			pickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, photonView.viewID);
		}
		else if (this == myPlayer)
		{
			UIManager.Instance().DidDenyAmmo(pickup.ammoType);
		}
	}

	[PunRPC]
	protected void GiveAmmo(int type, int amount, Vector3 position, int pickupId)
	{
		Gun.Type gunType = (Gun.Type)type;
		SetAmmo(gunType, Mathf.Min(AmmoCapacity(gunType), Ammo(gunType) + amount));
		ammoPickupIds.Add(pickupId);
		if (this == myPlayer)
		{
			UIManager.Instance().DidGetAmmo(gunType);
		}
	}

	//===================================== Grenades and packs =====================================

	private int GrenadeCapacity()
	{
		return 2 + Mathf.RoundToInt(grenadeStat);
	}

	private int HealthPackCapacity()
	{
		return 2 + Mathf.RoundToInt(healthStat);
	}

	public bool HasGrenadeSpace()
	{
		return grenades < GrenadeCapacity();
	}

	public bool HasHealthPackSpace()
	{
		return healthPacks < HealthPackCapacity();
	}

	[PunRPC]
	protected void GiveGrenadePickup(int pickupId)
	{
		grenades = Mathf.Min(GrenadeCapacity(), grenades + 1);
		if (this == myPlayer)
		{
			UIManager.Instance().DidChangeGrenadePickups(grenades);
			UIManager.Instance().UpdateGrenades(grenades, GrenadeCapacity());
		}
	}

	[PunRPC]
	protected void GiveHealthPickup(int pickupId)
	{
		healthPacks = Mathf.Min(HealthPackCapacity(), healthPacks + 1);
		if (this == myPlayer)
		{
			UIManager.Instance().DidChangeHealthPickups(healthPacks);
			UIManager.Instance().UpdateHealthPacks(healthPacks, HealthPackCapacity());
		}
	}

	/// <summary>
	/// Throws a grenade the way the body faces, up and forward.
	/// </summary>
	public bool UseGrenade()
	{
		if (!IsAlive() || grenades <= 0)
		{
			return false;
		}
		grenades--;
		Vector3 forward = aimRotation * Vector3.forward;
		if (body != null && body.bodyPivot != null)
		{
			forward = body.bodyPivot.forward;
		}
		Vector3 start = transform.position + Vector3.up * 1.5f + forward * 0.5f;
		Grenade grenade = PhotonNetwork.Instantiate("Prefabs/Grenade", start, Quaternion.identity, 0).GetComponent<Grenade>();
		grenade.Throw(start, forward * 10f + Vector3.up * 4f, this);
		if (this == myPlayer)
		{
			UIManager.Instance().DidChangeGrenadePickups(grenades);
			UIManager.Instance().UpdateGrenades(grenades, GrenadeCapacity());
		}
		return true;
	}

	//=========================================== Clothing ===========================================

	/// <summary>
	/// Armour from a pickup replaces the piece of its type; the stats of all pieces add up.
	/// </summary>
	[PunRPC]
	protected void EquipClothingWithDescriptor(string descriptorJson)
	{
		Clothing.ClothingComboDescriptor descriptor = JsonUtility.FromJson<Clothing.ClothingComboDescriptor>(descriptorJson);
		// The piece it replaces drops back into the world where the player stands.
		if (armor.ContainsKey(descriptor.type) && photonView.isMine)
		{
			Arena.Current().photonView.RPC("DropClothingPickup", PhotonTargets.MasterClient, transform.position + Vector3.up * 0.5f, Quaternion.identity, armor[descriptor.type].worldCounterpartId);
		}
		armor[descriptor.type] = descriptor;
		armorStat = speedStat = visibilityStat = capacityStat = healthStat = grenadeStat = 0;
		foreach (Clothing.ClothingComboDescriptor piece in armor.Values)
		{
			armorStat += piece.armorStat;
			speedStat += piece.speedStat;
			visibilityStat += piece.visibilityStat;
			capacityStat += piece.capacityStat;
			healthStat += piece.healthStat;
			grenadeStat += piece.grenadeStat;
		}
		visibilityMultiplier = 1f + 0.05f * visibilityStat;
		if (body != null)
		{
			foreach (Clothing.ClothingDescriptor part in descriptor.clothingParts)
			{
				body.RigClothing(PrefabFactory.Instance().CreateClothingPrefab(part.id).GetComponent<Clothing>(), true);
			}
		}
		if (this == myPlayer)
		{
			UIManager.Instance().DidGetClothing(descriptor);
			if (TutorialManager.Current() != null)
			{
				TutorialManager.Current().PlayerPickedUpArmor();
			}
		}
	}

	//========================================= Comparisons =========================================

	/// <summary>
	/// The pickups this client's player stands by; the slot of each kind compares the latest one.
	/// </summary>
	private T LastCompared<T>(Predicate<T> match) where T : WorldPickup
	{
		for (int i = compared.Count - 1; i >= 0; i--)
		{
			T pickup = compared[i] as T;
			if (pickup != null && match(pickup))
			{
				return pickup;
			}
		}
		return null;
	}

	public void RegisterGunForComparison(GunPickup pickup)
	{
		compared.Add(pickup);
		UIManager.Instance().SetWeaponComparison(pickup.GetGunType(), pickup);
	}

	public void DeregisterGunForComparison(GunPickup pickup)
	{
		compared.Remove(pickup);
		UIManager.Instance().SetWeaponComparison(pickup.GetGunType(), LastCompared<GunPickup>(p => p.GetGunType() == pickup.GetGunType()));
	}

	public void RegisterClothingForComparison(ClothingPickup pickup)
	{
		compared.Add(pickup);
		UIManager.Instance().SetClothingComparison(pickup.GetClothingType(), pickup);
	}

	public void DeregisterClothingForComparison(ClothingPickup pickup)
	{
		compared.Remove(pickup);
		UIManager.Instance().SetClothingComparison(pickup.GetClothingType(), LastCompared<ClothingPickup>(p => p.GetClothingType() == pickup.GetClothingType()));
	}

	public void RegisterHealthPickupForComparison(HealthPickup pickup)
	{
		compared.Add(pickup);
		UIManager.Instance().SetHealthPickupComparison(pickup);
	}

	public void DeregisterHealthPickupForComparison(HealthPickup pickup)
	{
		compared.Remove(pickup);
		UIManager.Instance().SetHealthPickupComparison(LastCompared<HealthPickup>(p => true));
	}

	public void RegisterGrenadePickupForComparison(GrenadePickup pickup)
	{
		compared.Add(pickup);
		UIManager.Instance().SetGrenadePickupComparison(pickup);
	}

	public void DeregisterGrenadePickupForComparison(GrenadePickup pickup)
	{
		compared.Remove(pickup);
		UIManager.Instance().SetGrenadePickupComparison(LastCompared<GrenadePickup>(p => true));
	}

	//============================================ Crate ============================================

	/// <summary>
	/// The master makes a hidden crate for this player's loot and sends back its id.
	/// </summary>
	public void MakeCrate()
	{
		Arena.Current().photonView.RPC("MakeCrate", PhotonTargets.MasterClient, photonView.viewID);
	}

	[PunRPC]
	protected void RegisterCrate(int crateId)
	{
		this.crateId = crateId;
	}
}
