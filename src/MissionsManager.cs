/*
 * Missions load from PlayerPrefs on Awake, an empty slot staying null until ReplaceMission rolls a
 * new one into it. ProgressMissions advances missions of one goal and is fed both by callers
 * elsewhere and by the hit tracking here: HitPlayer records a hit, Update turns it into kill
 * progress when the hit player dies within the window, and EquippedItem counts each picked-up item
 * once per match. A mission saves itself after each change. Hits and equipped ids are cleared on
 * every scene load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps one mission per slot, rolled from the constraints below. A mission counts only once
/// started, a MATCH-scope one only within one match, and every mission ends at its end date,
/// started or not. Missions are saved in PlayerPrefs as JSON under "mission" + slot.
/// </summary>
public class MissionsManager : MonoBehaviour {
	[Serializable]
	public class Mission {
		/// <summary>
		/// Also the suffix of the PlayerPrefs key and the index into slotHours when rolled.
		/// </summary>
		public int slot;
		public MissionGoal goal;
		public MissionScope scope;
		public MissionState state;
		public bool claimed;
		public int goalAmount;
		public int goalProgress;
		public int acceptValue;
		public int rewardValue;
		public bool isRewardGems;
		/// <summary>
		/// A DateTime in ToBinary form; _endDate turns it back.
		/// </summary>
		public long endDate;

		/// <summary>
		/// Start moves a mission from READY to ACTIVE; any state other than READY counts as
		/// started.
		/// </summary>
		public bool started { get { return state != MissionState.READY; } }
		public DateTime _endDate { get { return DateTime.FromBinary(endDate); } }

		public bool TimeIsUp() {
			// Same clock ReplaceMission uses to set endDate.
			return UnbiasedTime.Instance.Now() > _endDate;
		}

		public bool IsCompleted() {
			return state == MissionState.COMPLETED;
		}

		public string Stringify(bool allcaps) {
			// goalTexts is indexed by the goal's int value, so its order must follow MissionGoal;
			// a goal at index 0 with amount 12 in MATCH scope reads "Get 12 kills in one match".
			string s = string.Format(goalTexts[(int)goal], goalAmount) + (scope == MissionScope.MATCH ? " in one match" : string.Empty);
			return allcaps ? s.ToUpper() : s;
		}

		public void Start() {
			// Progress and claimed are left as they are.
			state = MissionState.ACTIVE;
			Save();
		}

		/// <summary>
		/// True only the first time a completed mission is claimed.
		/// </summary>
		public bool Claim() {
			if (!IsCompleted() || claimed) {
				return false;
			}
			claimed = true;
			Save();
			return true;
		}

		public void Progress(int amount) {
			// Capped at goalAmount: 4 of 5 plus 3 gives 5, and the mission becomes COMPLETED.
			goalProgress = Mathf.Min(goalProgress + amount, goalAmount);
			if (goalProgress >= goalAmount) {
				state = MissionState.COMPLETED;
			}
			Save();
		}

		public void Save() {
			// Overwrites the whole saved mission for this slot, state and claimed included.
			PlayerPrefs.SetString("mission" + slot, JsonUtility.ToJson(this));
		}
	}

	static readonly string[] goalTexts = {
		"Get {0} kills", "Get {0} pistol kills", "Get {0} SMG kills", "Get {0} shotgun kills", "Get {0} rifle kills",
		"Get {0} grenade kills", "Heal {0} times", "Win {0} online matches", "Win {0} easy matches", "Win {0} medium matches",
		"Win {0} hard matches", "Win {0} pro matches", "Reach gear score {0}", "Earn {0} XP", "Equip {0} rare items",
		"Pick up {0} pistols", "Pick up {0} SMGs", "Pick up {0} shotguns", "Pick up {0} rifles", "Earn {0} coins",
		"Equip {0} head armors", "Equip {0} masks", "Equip {0} body armors", "Equip {0} leg armors", "Equip {0} shoes",
		"Equip {0} backpacks", "Pick up {0} health packs", "Pick up {0} grenades", "Open {0} loot boxes", "Play the tutorial"
	};

	// The goals that something in the game advances.
	static readonly MissionConstraint[] constraints = {
		new MissionConstraint(MissionGoal.KILLS, false, 10, 25, 3, 6, 4),
		new MissionConstraint(MissionGoal.PISTOL_KILLS, false, 3, 8, 1, 3, 2),
		new MissionConstraint(MissionGoal.SMG_KILLS, false, 3, 8, 1, 3, 2),
		new MissionConstraint(MissionGoal.SHOTGUN_KILLS, false, 3, 8, 1, 3, 2),
		new MissionConstraint(MissionGoal.RIFLE_KILLS, false, 3, 8, 1, 3, 2),
		new MissionConstraint(MissionGoal.GRENADE_KILLS, false, 2, 5, 1, 2, 1),
		new MissionConstraint(MissionGoal.WIN_ONLINE, true, 1, 3, 0, 0, 2),
		new MissionConstraint(MissionGoal.WIN_EASY, true, 1, 3, 0, 0, 1),
		new MissionConstraint(MissionGoal.WIN_MEDIUM, true, 1, 2, 0, 0, 1),
		new MissionConstraint(MissionGoal.EQUIP_RARE, false, 3, 6, 1, 2, 2),
		new MissionConstraint(MissionGoal.EQUIP_PISTOL, false, 3, 6, 1, 2, 1),
		new MissionConstraint(MissionGoal.EQUIP_SMG, false, 3, 6, 1, 2, 1),
		new MissionConstraint(MissionGoal.EQUIP_SHOTGUN, false, 3, 6, 1, 2, 1),
		new MissionConstraint(MissionGoal.EQUIP_RIFLE, false, 3, 6, 1, 2, 1),
		new MissionConstraint(MissionGoal.EQUIP_HEAD, false, 3, 6, 1, 2, 1),
		new MissionConstraint(MissionGoal.EQUIP_FACE, false, 3, 6, 1, 2, 1),
		new MissionConstraint(MissionGoal.EQUIP_CHEST, false, 3, 6, 1, 2, 1),
		new MissionConstraint(MissionGoal.EQUIP_LEGS, false, 3, 6, 1, 2, 1),
		new MissionConstraint(MissionGoal.EQUIP_FEET, false, 3, 6, 1, 2, 1),
		new MissionConstraint(MissionGoal.EQUIP_BACKPACK, false, 3, 6, 1, 2, 1),
		new MissionConstraint(MissionGoal.COINS, true, 100, 300, 0, 0, 2),
		new MissionConstraint(MissionGoal.OPEN_LOOT, true, 1, 2, 0, 0, 1),
		new MissionConstraint(MissionGoal.PLAY_TUTORIAL, true, 1, 1, 0, 0, 1)
	};

	// Hours a mission lasts, by slot.
	static readonly int[] slotHours = { 6, 12, 24 };

	// A hit counts as the kill when its player dies within this many seconds.
	const float killWindow = 2f;

	/// <summary>
	/// A pending kill credit for one target, keyed by its owner and AI view id.
	/// </summary>
	class Hit {
		public PhotonPlayer owner;
		public int aiId;
		public MissionGoal goal;
		public float time;
	}

	[SerializeField] GameObject notificationPrompt;

	static MissionsManager missionsManager;
	/// <summary>
	/// One entry per slot, matching the three entries of slotHours.
	/// </summary>
	Mission[] missions = new Mission[3];
	List<Hit> hits = new List<Hit>();
	/// <summary>
	/// World counterpart ids of items already counted this match.
	/// </summary>
	HashSet<int> equippedIds = new HashSet<int>();

	void Awake() {
		DontDestroyOnLoad(gameObject);
		missionsManager = this;
		for (int i = 0; i < missions.Length; i++) {
			string json = PlayerPrefs.GetString("mission" + i, string.Empty);
			// An empty slot stays null, and GetActiveMission returns null for it.
			missions[i] = json.Length > 0 ? JsonUtility.FromJson<Mission>(json) : null;
		}
	}

	public static MissionsManager Instance() {
		return missionsManager;
	}

	void OnEnable() {
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDisable() {
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	// A new match restarts the MATCH-scope missions still running.
	void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		// Cleared on every scene load, including scenes that are not matches.
		hits.Clear();
		equippedIds.Clear();
		// Only scenes whose names start with "battleMap" count as a match.
		if (!scene.name.StartsWith("battleMap")) {
			return;
		}
		foreach (Mission m in missions) {
			// Only ACTIVE ones restart; a completed MATCH-scope mission keeps its progress.
			if (m != null && m.state == MissionState.ACTIVE && m.scope == MissionScope.MATCH) {
				m.goalProgress = 0;
				m.Save();
			}
		}
	}

	public Mission GetActiveMission(int slot) {
		return missions[slot];
	}

	public Mission ReplaceMission(int slot) {
		// Weights line up with constraints by index for the weighted pick.
		float[] weights = new float[constraints.Length];
		for (int i = 0; i < constraints.Length; i++) {
			weights[i] = constraints[i].weight;
		}
		MissionConstraint c = Util.WeightedChoice(weights, constraints);
		Mission m = new Mission();
		m.slot = slot;
		m.goal = c.goal;
		// A global-only goal always gets GLOBAL; any other gets GLOBAL or MATCH with even odds.
		m.scope = c.globalScopeOnly || UnityEngine.Random.value < 0.5f ? MissionScope.GLOBAL : MissionScope.MATCH;
		// The integer Random.Range excludes its upper bound, so the +1 makes the maximum
		// reachable: min 3 and max 8 give 3 to 8.
		m.goalAmount = m.scope == MissionScope.GLOBAL ? UnityEngine.Random.Range(c.minGlobalGoal, c.maxGlobalGoal + 1) : UnityEngine.Random.Range(c.minRunGoal, c.maxRunGoal + 1);
		// Slot 0 costs 5 and rewards 25, slot 1 costs 10 and rewards 50, slot 2 costs 15 and
		// rewards 3 gems.
		m.acceptValue = 5 * (slot + 1);
		m.isRewardGems = slot == 2;
		m.rewardValue = m.isRewardGems ? 3 : 25 * (slot + 1);
		// Slot 0 ends 6 hours from now, slot 1 in 12, slot 2 in 24.
		m.endDate = UnbiasedTime.Instance.Now().AddHours(slotHours[slot]).ToBinary();
		m.Save();
		missions[slot] = m;
		return m;
	}

	public void ProgressMissions(MissionGoal goal, int amount) {
		foreach (Mission m in missions) {
			// READY, completed and expired missions get no progress.
			if (m != null && m.state == MissionState.ACTIVE && m.goal == goal && !m.TimeIsUp()) {
				m.Progress(amount);
			}
		}
	}

	/// <summary>
	/// Records the local player's hit; it becomes a kill of the goal's kind if that player dies
	/// soon after.
	/// </summary>
	public void HitPlayer(PhotonPlayer owner, int aiId, MissionGoal goal) {
		// Only the latest hit per target is kept, so the kill goes to the last weapon's goal and
		// the window starts from the last hit.
		hits.RemoveAll(h => h.owner == owner && h.aiId == aiId);
		hits.Add(new Hit { owner = owner, aiId = aiId, goal = goal, time = Time.time });
	}

	void Update() {
		if (hits.Count == 0) {
			return;
		}
		foreach (NetworkedPlayer p in FindObjectsOfType<NetworkedPlayer>()) {
			// Skips players still alive, the local player and teammates; nothing counts while
			// there is no local player.
			if (!p.isDead || p == NetworkedPlayer.myPlayer || NetworkedPlayer.myPlayer == null || NetworkedPlayer.myPlayer.IsTeammate(p)) {
				continue;
			}
			// A view without an owner is looked up under the master client, so a hit on such a
			// player matches only if it was recorded with the master as owner.
			PhotonPlayer owner = p.photonView.owner != null ? p.photonView.owner : PhotonNetwork.masterClient;
			Hit hit = hits.Find(h => h.owner == owner && h.aiId == p.AiPhotonViewId());
			if (hit != null) {
				// Removing the matched hit stops a death seen on later frames from counting again.
				hits.Remove(hit);
				ProgressMissions(MissionGoal.KILLS, 1);
				ProgressMissions(hit.goal, 1);
			}
		}
		// Expiry runs after matching, so a hit made at 10.0 still matches a death seen at 12.0 and
		// is dropped after that.
		hits.RemoveAll(h => Time.time - h.time > killWindow);
	}

	/// <summary>
	/// Each picked-up item counts once a match; rare ones also count toward EQUIP_RARE.
	/// </summary>
	public void EquippedItem(MissionGoal goal, Rarity rarity, int worldCounterpartId) {
		// Add returns false for an id already counted this match.
		if (!equippedIds.Add(worldCounterpartId)) {
			return;
		}
		ProgressMissions(goal, 1);
		if (rarity == Rarity.RARE) {
			ProgressMissions(MissionGoal.EQUIP_RARE, 1);
		}
	}

	public void DoNotifications() {
		// Pending notifications are cancelled before the return notifications are set up again.
		Notifications.CancelAllNotifications();
		Notifications.SetUpReturnNotifications();
	}

	public void PromptNotifications() {
		notificationPrompt.SetActive(true);
	}

	public void AcceptNotifications() {
		// The acceptance is saved before registering.
		PlayerPrefs.SetInt("notificationsAccepted", 1);
		notificationPrompt.SetActive(false);
		Notifications.RegisterForNotifications();
		DoNotifications();
	}

	public void DeclineNotifications() {
		notificationPrompt.SetActive(false);
	}
}
