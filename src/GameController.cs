/*
 * Loads player progress, currency, upgrade levels, settings and stats from PlayerPrefs into static
 * fields during Awake. Other code reads and changes those fields directly; each mutator writes its
 * change back to PlayerPrefs, and the lifecycle hooks flush PlayerPrefs to disk. A cloud
 * backup/restore flow checks sign-in and shows a confirmation prompt whose accept action is kept
 * in one shared field. It then sends or requests a typed-attribute JSON record over HTTP, and the
 * callbacks apply the result and show a message. The class also converts XP to levels, handles the
 * hardware back key and parses invite deep links.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AppAdvisory.social;
using DDBHelper;
using LitJson;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
	/// <summary>
	/// Per-player match counters, persisted as JSON under "playerStats" through JsonUtility, which
	/// needs the Serializable attribute and public fields.
	/// </summary>
	[Serializable]
	public class Stats {
		public int onlineFirstPlaces;
		public int onlineSecondPlaces;
		public int onlineThirdPlaces;
		public int onlineKills;
		public int onlineMatches;

		public int offlineEasyWins;
		public int offlineMediumWins;
		public int offlineHardWins;
		public int offlineProWins;
		public int offlineKills;
		public int offlineMatches;
	}

	/// <summary>
	/// XP needed to go from each level to the next; index i is the cost of reaching level i, and
	/// the last entry is reused for every level past the table.
	/// </summary>
	public static int[] levelXpSteps = new int[] {
		0, 100, 105, 115, 125, 140, 165, 200, 250, 325, 400, 500, 650, 775, 900, 1200, 1500, 2000
	};
	/// <summary>
	/// Running sums of levelXpSteps, filled only in Awake, so the level conversions below fail with
	/// a null array if called before then.
	/// </summary>
	public static int[] levelXpTotals;

	void Awake() {
		arStencilMaterial = _arStencilMaterial;

		aimAssist = PlayerPrefs.GetInt("aimAssist", 1) == 1;
		gameInvites = PlayerPrefs.GetInt("gameInvites", 1) == 1;

		// Prefix sum, e.g. steps 0,100,105,115 give totals 0,100,205,320; the full table ends at
		// 9450 for level 17.
		levelXpTotals = new int[levelXpSteps.Length];
		int total = 0;
		for (int i=0; i<levelXpTotals.Length; ++i) {
			total += levelXpSteps[i];
			levelXpTotals[i] = total;
		}

		Application.targetFrameRate = 60;

		DontDestroyOnLoad(gameObject);

		// Generated once and kept; a GUID with its hyphens stripped is 32 hex characters.
		if (!PlayerPrefs.HasKey("friendId")) {
			PlayerPrefs.SetString("friendId", System.Guid.NewGuid().ToString().Replace("-", ""));
		}

		// The starter head is picked at random on first launch only, then read back, so it stays
		// the same across sessions.
		if (!PlayerPrefs.HasKey("defaultHeadId")) {
			defaultHeadId = starterHeads[UnityEngine.Random.Range(0, starterHeads.Length)];
			PlayerPrefs.SetString("defaultHeadId", defaultHeadId);
		} else {
			defaultHeadId = PlayerPrefs.GetString("defaultHeadId");
		}

		// Marks default clothing ids as unlocked without overwriting a stored value, so a later
		// lock or unlock is kept.
		foreach (string id in defaultUnlockedShirtIds) {
			if (!PlayerPrefs.HasKey(id)) {
				PlayerPrefs.SetInt(id, 1);
			}
		}
		foreach (string id in defaultUnlockedPantIds) {
			if (!PlayerPrefs.HasKey(id)) {
				PlayerPrefs.SetInt(id, 1);
			}
		}
		// Runs after the unlock loops so the randomly selected first outfit is always one that is
		// already unlocked.
		if (!PlayerPrefs.HasKey("hasBeenDressed")) {
			Clothing.SelectClothing(Clothing.Type.SHIRT, defaultUnlockedShirtIds[UnityEngine.Random.Range(0, defaultUnlockedShirtIds.Length)]);
			Clothing.SelectClothing(Clothing.Type.PANTS, defaultUnlockedPantIds[UnityEngine.Random.Range(0, defaultUnlockedPantIds.Length)]);
			PlayerPrefs.SetInt("hasBeenDressed", 1);
		}

		numCoins = PlayerPrefs.GetInt("numCoins", 40);
		numGems = PlayerPrefs.GetInt("numGems", 0);

		speedLevel = PlayerPrefs.GetInt("speedLevel", 0);
		armorLevel = PlayerPrefs.GetInt("armorLevel", 0);
		ammoLevel = PlayerPrefs.GetInt("ammoLevel", 0);
		coinMultLevel = PlayerPrefs.GetInt("coinMultLevel", 0);

		// Stored upgrade levels are clamped to 0..5 on load; the Upgrade methods below do not
		// check this range themselves.
		if (speedLevel < 0) {
			speedLevel = 0;
		} else if (speedLevel > 5) {
			speedLevel = 5;
		}

		if (armorLevel < 0) {
			armorLevel = 0;
		} else if (armorLevel > 5) {
			armorLevel = 5;
		}

		if (ammoLevel < 0) {
			ammoLevel = 0;
		} else if (ammoLevel > 5) {
			ammoLevel = 5;
		}

		if (coinMultLevel < 0) {
			coinMultLevel = 0;
		} else if (coinMultLevel > 5) {
			coinMultLevel = 5;
		}

		matchesRun = PlayerPrefs.GetInt("matchesRun", 0);
		menuTutorialStatus = PlayerPrefs.GetInt("menuTutorialStatus", 0);

		// Weighted blend: with 4000 MB system and 1000 MB graphics memory, memory is 4000 + (1000
		// - 4000) * 0.4 = 2800; with 8 cores at 2000 the cpu term is 16000, giving 2800 + (16000 -
		// 2800) * 0.7 = 12040.
		const int memoryWeight = 40;
		const int gpuWeight = 70;

		float memory = Mathf.RoundToInt(Mathf.Lerp(SystemInfo.systemMemorySize, SystemInfo.graphicsMemorySize, memoryWeight / 100f));     // getting the average memory size
		float cpu = SystemInfo.processorFrequency * SystemInfo.processorCount;  // calculating CPU freq and number of cores
		performanceRating = UnityEngine.Mathf.RoundToInt(Mathf.Lerp(memory, cpu, gpuWeight / 100f));

		// Falls back to zeroed Stats when FromJson returns null, so playerStats is non-null after
		// Awake.
		var statsJson = PlayerPrefs.GetString("playerStats", string.Empty);
		var stats = JsonUtility.FromJson<Stats>(statsJson);
		if (stats == null) {
			playerStats = new Stats();
		} else {
			playerStats = stats;
		}
	}

	/// <summary>
	/// Flips the in-memory flag, persists it as 1 or 0, and returns the new value for the caller's
	/// UI.
	/// </summary>
	public static bool ToggleInvites() {
		gameInvites = !gameInvites;
		PlayerPrefs.SetInt("gameInvites", gameInvites ? 1 : 0);
		return gameInvites;
	}

	public static bool ToggleAimAssist() {
		aimAssist = !aimAssist;
		PlayerPrefs.SetInt("aimAssist", aimAssist ? 1 : 0);
		return aimAssist;
	}

	public static void SetDoneTutorial() {
		PlayerPrefs.SetInt("didTutorial", 1);
	}

	/// <summary>
	/// Only checks that the key exists, not its value.
	/// </summary>
	public static bool HasDoneTutorial() {
		return PlayerPrefs.HasKey("didTutorial");
	}

	public static void IncrementMenuTutorialStatus() {
		++menuTutorialStatus;
		PlayerPrefs.SetInt("menuTutorialStatus", menuTutorialStatus);
	}

	private static GameType _selectedGameType = GameType.SOLO;
	public static GameType SelectedGameType {
		get { return _selectedGameType; }
		set { _selectedGameType = value; }
	}

	[SerializeField]
	private GameObject cloudPrompt;
	[SerializeField]
	private GameObject cloudMessage;
	[SerializeField]
	private Text cloudPromptText;
	[SerializeField]
	private Text cloudMessageText;
	[SerializeField]
	private BestScoresUI bestScoresUI;
	/// <summary>
	/// Holds the action of the most recently shown prompt; showing a new prompt replaces it.
	/// </summary>
	private Action cloudPromptAcceptAction;
	[SerializeField]
	private Material _arStencilMaterial;
	/// <summary>
	/// Static copy of the serialized material, set in Awake, so static code can reach it without an
	/// instance.
	/// </summary>
	public static Material arStencilMaterial;

	[SerializeField]
	private GameObject arModeButton;

	public static Difficulty difficulty = Difficulty.MEDIUM;
	public static bool aimAssist = true;
	public static bool gameInvites = true;
	public static bool arMode = false;
	public static float arTwistAngle = 0;

	public static float performanceRating;

	public static string defaultHeadId;
	private string[] starterHeads = new string[] {
		"male_head_00",
		"male_head_01",
		"male_head_02",
		"male_head_03",
		"female_head_00",
		"female_head_01",
		"female_head_02",
		"female_head_03",
	};
	private string[] defaultUnlockedShirtIds = new string[] {
		"clothing_shirt_001",
		"clothing_shirt_01",
	};
	private string[] defaultUnlockedPantIds = new string[] {
		"clothing_pants_00",
		"clothing_pants_01",
	};

	public static Stats playerStats;

	public static int numCoins;
	public static int numGems;

	public static int speedLevel;
	public static int armorLevel;
	public static int ammoLevel;
	public static int coinMultLevel;

	public static int matchesRun;
	public static int menuTutorialStatus;

	/// <summary>
	/// When the user is not signed in, a prompt first asks to authenticate and only then continues
	/// to the backup confirmation; when signed in, it goes straight to the confirmation.
	/// </summary>
	public void OnBackupUnlockablesPressed() {
		SoundManager.PlaySound2D(GameSound.Menu_Forward);

		if (Social.Active.localUser == null || !Social.Active.localUser.authenticated) {
			ShowCloudPrompt(Localizer.String("gr_194", false, "Google Play") + " " + Localizer.String("gr_198", false), () => {
				AuthenticateForBackup();
			});
		} else {
			OnAuthenticatedForBackup();
		}
	}

	public void OnRestoreUnlockablesPressed() {
		SoundManager.PlaySound2D(GameSound.Menu_Forward);

		if (Social.Active.localUser == null || !Social.Active.localUser.authenticated) {
			ShowCloudPrompt(Localizer.String("gr_195", false, "Google Play") + " " + Localizer.String("gr_198", false), () => {
				AuthenticateForRestore();
			});
		} else {
			OnAuthenticatedForRestore();
		}
	}

	/// <summary>
	/// Authentication is asynchronous; the backup confirmation is shown from the callback only on
	/// success, otherwise a failure message is shown.
	/// </summary>
	public void AuthenticateForBackup() {
		Social.localUser.Authenticate((bool success) => {
			if (success && !string.Equals(Social.localUser.id, "1000")) {
				OnAuthenticatedForBackup();
			} else {
				ShowCloudMessage(Localizer.String("gr_199", false));
			}
		});
	}

	public void AuthenticateForRestore() {
		Social.localUser.Authenticate((bool success) => {
			if (success && !string.Equals(Social.localUser.id, "1000")) {
				OnAuthenticatedForRestore();
			} else {
				ShowCloudMessage(Localizer.String("gr_199", false));
			}
		});
	}

	public void OnAuthenticatedForBackup() {
		ShowCloudPrompt(Localizer.String("gr_200", false), () => {
			StoreSaveState();
		});
	}

	public void OnAuthenticatedForRestore() {
		ShowCloudPrompt(Localizer.String("gr_200", false), () => {
			RestoreSaveState();
		});
	}

	private void ShowCloudPrompt(string message, Action acceptAction) {
		cloudPromptText.text = message;
		cloudPromptAcceptAction = acceptAction;
		cloudPrompt.SetActive(true);
	}

	private void ShowCloudMessage(string message) {
		cloudMessageText.text = message;
		cloudMessage.SetActive(true);
	}

	/// <summary>
	/// Panels are closed before the action runs because the action may open a new prompt right
	/// away, as OnAuthenticatedForBackup does, and closing afterwards would hide it.
	/// </summary>
	public void OnCloudPromptAccept() {
		SoundManager.PlaySound2D(GameSound.Menu_Forward);
		CloseCloudPanels();
		if (cloudPromptAcceptAction != null) {
			cloudPromptAcceptAction();
		}
	}

	public void OnCloudPromptCancel() {
		SoundManager.PlaySound2D(GameSound.Menu_Back);
		CloseCloudPanels();
	}

	private void CloseCloudPanels() {
		cloudPrompt.SetActive(false);
		cloudMessage.SetActive(false);
	}

	/// <summary>
	/// Backslashes are doubled before quotes are escaped; in the reverse order the backslash added
	/// for a quote would be doubled again. Example: a"b becomes a\"b. Null or empty input is
	/// returned unchanged.
	/// </summary>
	private static string EscapeJson(string value) {
		if (string.IsNullOrEmpty(value)) {
			return value;
		}
		return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
	}

	/// <summary>
	/// Gathers unlocked clothing, friends, upgrade levels, currency, XP and trophy state into one
	/// record keyed by platform and social id, and PUTs it; OnSaveStateStored reports the outcome.
	/// </summary>
	public void StoreSaveState() {
		PrefabFactory pf = PrefabFactory.Instance();

		List<string> unlockedClothes = new List<string>();
		foreach (string id in pf.ClothingIds()) {
			if (Clothing.IsIdUnlocked(id)) {
				unlockedClothes.Add(id);
			}
		}

		// Builds a JSON string array by hand, e.g. ["a","b"]; with no unlocked clothes the result
		// is "[]".
		string clothingMarshalled = "[";
		for (int i = 0; i < unlockedClothes.Count; i++) {
			if (i < unlockedClothes.Count - 1) {
				clothingMarshalled += string.Format("\"{0}\",", unlockedClothes[i]);
			} else {
				clothingMarshalled += string.Format("\"{0}\"", unlockedClothes[i]);
			}
		}
		clothingMarshalled += "]";

		string friendStatusesMarshalled = NetworkManagerTorrinex.Instance().FriendsListMarshalled();

		string platform = "EDITOR";
		string deviceId = "0";
		string friendId = PlayerPrefs.GetString("friendId");
		string username = PlayerPrefs.GetString("playerName", "unknown");
		// displayName keeps the local playerName, taken before username is replaced by the social
		// account name below.
		string displayName = username;

		// The record key becomes "AND:" plus the social user id; RestoreSaveState must build the
		// same key to find it.
		deviceId = Social.localUser.id;
		username = Social.Active.localUser.userName;
		platform = "AND";

		// Braces are doubled because string.Format treats single braces as placeholders, and
		// quotes are doubled for the verbatim string. The clothing and friends attributes are left
		// out entirely when their lists are "[]", so no empty string set is sent. XP is taken from
		// the "highScore" pref.
		string json = string.Format(
@"{{""Item"": {{""userId"" : {{ ""S"": ""{0}"" }}" +
(string.Equals(clothingMarshalled, "[]") ? string.Empty : (@", ""clothingList"" : {{ ""SS"": {1} }}"))+
(string.Equals(friendStatusesMarshalled, "[]") ? string.Empty : (@", ""friendsList"" : {{ ""SS"": {13} }}")) +
@", ""ammoLevel"" : {{ ""N"": ""{2}"" }}" +
@",""armorLevel"" : {{ ""N"": ""{3}"" }}" +
@",""coinMultLevel"" : {{ ""N"": ""{4}"" }}" +
@",""speedLevel"" : {{ ""N"": ""{5}"" }}" +
@",""userName"" : {{ ""S"": ""{6}"" }}" +
@",""displayName"" : {{ ""S"": ""{12}"" }}" +
@",""coins"" : {{ ""N"": ""{7}"" }}" +
@",""gems"" : {{ ""N"": ""{8}"" }}" +
@",""xp"" : {{ ""N"": ""{9}"" }}" +
@",""trophyUnlocked"" : {{ ""N"": ""{10}"" }}" +
@",""friendId"" : {{ ""S"": ""{11}"" }}" +
@"}},""TableName"": ""GunsRoyale""}}",
			string.Format("{0}:{1}", platform, deviceId),
			clothingMarshalled,
			ammoLevel,
			armorLevel,
			coinMultLevel,
			speedLevel,
			EscapeJson(username),
			numCoins,
			numGems,
			PlayerPrefs.GetInt("highScore", 0),
			PlayerPrefs.GetInt("trophyUnlocked", 0),
			friendId,
			EscapeJson(displayName),
			friendStatusesMarshalled
		);

		DynamoDBHTTP.Instance().SendWWWRequest(DBOperation.PUT, json, OnSaveStateStored);
	}

	/// <summary>
	/// Requests the record stored by StoreSaveState, using the same key format.
	/// </summary>
	public void RestoreSaveState() {
		string platform = "EDITOR";
		string deviceId = "0";
		deviceId = Social.localUser.id;
		platform = "AND";

		string json = string.Format(@"{{""Key"": {{""userId"" : {{ ""S"": ""{0}"" }}}},""TableName"": ""GunsRoyale""}}", string.Format("{0}:{1}", platform, deviceId));

		DynamoDBHTTP.Instance().SendWWWRequest(DBOperation.GET, json, OnSaveStateRestored);
	}

	/// <summary>
	/// A null response counts as code 0, so only a 200 reaches the success message.
	/// </summary>
	private void OnSaveStateStored(WWW response) {
		int responseCode = response != null ? Util.GetResponseCode(response) : 0;

		if (responseCode == 200) {
			SoundManager.PlaySound2D(GameSound.Menu_Results_Regular);
			ShowCloudMessage(Localizer.String("gr_211", false));
		} else {
			SoundManager.PlaySound2D(GameSound.Menu_Error);
			ShowCloudMessage(Localizer.String("gr_212", false));
		}
	}

	/// <summary>
	/// Mirrors the stored record for JsonUtility. Numbers arrive as strings under N and are parsed
	/// later. Within ItemAttributes the name String means the nested class. The user and display
	/// names are not read back.
	/// </summary>
	[Serializable]
	public class DBRestoreResponse {
		[Serializable]
		public class ItemAttributes {
			[Serializable]
			public class StringSet {
				public string[] SS;
			}
			[Serializable]
			public class Integer {
				public string N;
			}
			[Serializable]
			public class String {
				public string S;
			}

			public StringSet clothingList;
			public StringSet friendsList;
			public Integer ammoLevel;
			public Integer armorLevel;
			public Integer coinMultLevel;
			public Integer speedLevel;
			public Integer coins;
			public Integer gems;
			public Integer xp;
			public Integer trophyUnlocked;
			public String friendId;
		}
		public ItemAttributes Item;
	}

	/// <summary>
	/// Three outcomes are possible: restored, no usable record, or a request or parse failure that
	/// falls through to the message at the end.
	/// </summary>
	private void OnSaveStateRestored(WWW response) {
		int responseCode = response != null ? Util.GetResponseCode(response) : 0;

		if (responseCode == 200 && !string.IsNullOrEmpty(response.text)) {
			DBRestoreResponse restore = JsonUtility.FromJson<DBRestoreResponse>(response.text);
			if (restore != null) {
				// A record without a non-empty clothing list is treated as no backup;
				// StoreSaveState omits the list when nothing is unlocked, so such a record lands
				// here.
				if (restore.Item != null && restore.Item.clothingList != null && restore.Item.clothingList.SS != null && restore.Item.clothingList.SS.Length > 0) {
					// Each field is applied only when present. int.Parse throws on non-numeric
					// text, which stops the method with the earlier fields already written.
					if (restore.Item.ammoLevel != null && !string.IsNullOrEmpty(restore.Item.ammoLevel.N)) {
						ammoLevel = int.Parse(restore.Item.ammoLevel.N);
						PlayerPrefs.SetInt("ammoLevel", ammoLevel);
					}

					if (restore.Item.armorLevel != null && !string.IsNullOrEmpty(restore.Item.armorLevel.N)) {
						armorLevel = int.Parse(restore.Item.armorLevel.N);
						PlayerPrefs.SetInt("armorLevel", armorLevel);
					}

					if (restore.Item.coinMultLevel != null && !string.IsNullOrEmpty(restore.Item.coinMultLevel.N)) {
						coinMultLevel = int.Parse(restore.Item.coinMultLevel.N);
						PlayerPrefs.SetInt("coinMultLevel", coinMultLevel);
					}

					if (restore.Item.speedLevel != null && !string.IsNullOrEmpty(restore.Item.speedLevel.N)) {
						speedLevel = int.Parse(restore.Item.speedLevel.N);
						PlayerPrefs.SetInt("speedLevel", speedLevel);
					}

					PrefabFactory pf = PrefabFactory.Instance();

					// Sets every known clothing id to match the backup, so items unlocked locally
					// but missing from it become locked.
					if (restore.Item.clothingList != null && restore.Item.clothingList.SS != null) {
						List<string> dbUnlockedClothes = new List<string>(restore.Item.clothingList.SS);

						foreach (string id in pf.ClothingIds()) {
							if (!string.IsNullOrEmpty(id)) {
								if (dbUnlockedClothes.Contains(id)) {
									Clothing.UnlockId(id);
								} else {
									Clothing.LockId(id);
								}
							}
						}
					}

					if (restore.Item.friendsList != null && restore.Item.friendsList.SS != null) {
						foreach (var f in restore.Item.friendsList.SS) {
							NetworkManagerTorrinex.Instance().AddFriend(f);
						}
					}

					if (restore.Item.coins != null && !string.IsNullOrEmpty(restore.Item.coins.N)) {
						numCoins = int.Parse(restore.Item.coins.N);
						PlayerPrefs.SetInt("numCoins", numCoins);
					}

					if (restore.Item.gems != null && !string.IsNullOrEmpty(restore.Item.gems.N)) {
						numGems = int.Parse(restore.Item.gems.N);
						PlayerPrefs.SetInt("numGems", numGems);
					}

					// Backed-up XP is written to the "highScore" pref, the same key StoreSaveState
					// reads it from.
					if (restore.Item.xp != null && !string.IsNullOrEmpty(restore.Item.xp.N)) {
						var xp = int.Parse(restore.Item.xp.N);
						PlayerPrefs.SetInt("highScore", xp);
					}

					if (restore.Item.trophyUnlocked != null && !string.IsNullOrEmpty(restore.Item.trophyUnlocked.N)) {
						var trophyUnlocked = int.Parse(restore.Item.trophyUnlocked.N);
						TrophiesManager.trophyUnlocked = trophyUnlocked;
						PlayerPrefs.SetInt("trophyUnlocked", trophyUnlocked);
					}

					if (restore.Item.friendId != null && !string.IsNullOrEmpty(restore.Item.friendId.S)) {
						PlayerPrefs.SetString("friendId", restore.Item.friendId.S);
					}

					CurrencyUI.Instance().UpdateUI();

					// OnEnable is called by hand to refresh the scores when the panel is already
					// visible, since it will not be re-enabled.
					if (bestScoresUI != null && bestScoresUI.gameObject.activeSelf) {
						bestScoresUI.OnEnable();
					}

					SoundManager.PlaySound2D(GameSound.Menu_Results_Regular);
					ShowCloudMessage(Localizer.String("gr_213", false));
				} else {
					SoundManager.PlaySound2D(GameSound.Menu_Error);
					ShowCloudMessage(Localizer.String("gr_214", false));
				}
				return;
			}
		}

		// Reached on a non-200 code, an empty body or a null parse result.
		SoundManager.PlaySound2D(GameSound.Menu_Error);
		ShowCloudMessage(Localizer.String("gr_215", false));
	}

	/// <summary>
	/// Finds the highest level whose total is at most xp. Example: 250 fails at totals 100 and 205
	/// but is below 320, giving level 2. At or past 9450, each further 2000 XP adds a level, so
	/// 13450 gives 17 + 4000 / 2000 = 19. Negative xp yields 0.
	/// </summary>
	public static int XpToLevel(int xp) {
		if (xp >= levelXpTotals[levelXpTotals.Length-1]) {
			return (levelXpTotals.Length-1) + ((xp - levelXpTotals[levelXpTotals.Length-1]) / levelXpSteps[levelXpSteps.Length-1]);
		} else {
			for (int i=0; i<levelXpTotals.Length-1; ++i) {
				if (xp < levelXpTotals[i+1]) {
					return i;
				}
			}

			// cannot resolve? just return 0
			return 0;
		}
	}

	/// <summary>
	/// Inverse of XpToLevel: level 19 gives 9450 + 2 * 2000 = 13450. level must be at least 0
	/// because it indexes the table directly.
	/// </summary>
	public static int LevelToXp(int level) {
		if (level > levelXpTotals.Length-1) {
			return levelXpTotals[levelXpTotals.Length-1] + ((level - (levelXpTotals.Length-1)) * levelXpSteps[levelXpSteps.Length-1]);
		} else {
			return levelXpTotals[level];
		}
	}

	/// <summary>
	/// Fraction of the way from the current level's threshold to the next: 250 XP is level 2, so
	/// (250 - 205) / (320 - 205) is about 0.39.
	/// </summary>
	public static float ProgressToNextLevelNormalized(int xp) {
		int level = XpToLevel(xp);
		int levelXp = LevelToXp(level);
		int nextLevelXp = LevelToXp(level + 1);
		return Mathf.InverseLerp(levelXp, nextLevelXp, xp);
	}

	/// <summary>
	/// Runs after every Awake, so the generated player name and the other prefs are flushed
	/// together by the Save call.
	/// </summary>
	void Start() {
		if (!PlayerPrefs.HasKey("playerName")) {
			PlayerPrefs.SetString("playerName", RandomName(false));
		}

		if (!ArSupportWrapper.Instance().ArIsSupported()) {
			DebugWindow.PrintMessage("Disabling AR!", Color.red);
			arModeButton.gameObject.SetActive(false);
		} else {
			DebugWindow.PrintMessage("Allowing AR!", Color.green);
		}

		LeaderboardManager.LEADERBOARDID = "YOUR_LEADERBOARD_ID";

		PlayerPrefs.Save();

		// The static flag keeps Init to one call per process even when this object is created
		// again.
		if (!LeaderboardManager.LEADERBOARD_INIT_IS_INITIALIZED) {
			LeaderboardManager.Init();
		}

		LeaderboardManager.LEADERBOARD_INIT_IS_INITIALIZED = true;
	}

	/// <summary>
	/// A negative num spends coins; only gains count toward coin missions.
	/// </summary>
	public static void GetCoins(int num) {
		numCoins += num;
		PlayerPrefs.SetInt("numCoins", numCoins);
		if (num > 0) {
			MissionsManager.Instance().ProgressMissions(MissionGoal.COINS, num);
		}
	}

	public static void GetGems(int num) {
		numGems += num;
		PlayerPrefs.SetInt("numGems", numGems);
	}

	/// <summary>
	/// Increments without checking the 0..5 range that Awake enforces on load.
	/// </summary>
	public static void UpgradeSpeed() {
		++speedLevel;
		PlayerPrefs.SetInt("speedLevel", speedLevel);
	}

	public static void UpgradeArmor() {
		++armorLevel;
		PlayerPrefs.SetInt("armorLevel", armorLevel);
	}

	public static void UpgradeAmmo() {
		++ammoLevel;
		PlayerPrefs.SetInt("ammoLevel", ammoLevel);
	}

	public static void UpgradeCoinMult() {
		++coinMultLevel;
		PlayerPrefs.SetInt("coinMultLevel", coinMultLevel);
	}

	public static void IncrementMatchRun() {
		++matchesRun;
		PlayerPrefs.SetInt("matchesRun", matchesRun);
	}

	/// <summary>
	/// The setters in this class only call PlayerPrefs.Set*; the hooks below call this so changes
	/// reach disk when the app quits, loses focus or is paused.
	/// </summary>
	public static void Save() {
		PlayerPrefs.Save();
	}

	void OnApplicationQuit() {
		Save();
	}

	void OnApplicationFocus(bool hasFocus) {
		if (!hasFocus) {
			Save();
		}
	}

	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			Save();
		}
	}

	void Update() {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			// scan through scene to find top-priority back button
			BackButton active = null;
			// The comparison is strict, so among equal priorities the first one found is pressed.
			foreach (var backButton in FindObjectsOfType<BackButton>()) {
				if (backButton.gameObject.activeInHierarchy) {
					if (active == null || backButton.priority > active.priority) {
						active = backButton;
					}
				}
			}
			if (active != null) {
				active.Press();
			}
		}
	}

	/// <summary>
	/// Bot names add the AI player count as two digits. Player names add a number from 000 to 999,
	/// because Random.Range excludes its integer maximum.
	/// </summary>
	public static string RandomName(bool bot = false) {
		if (bot) {
			int numBot = MatchManager.Instance().NumAiPlayers();
			return string.Format(Localizer.String("gr_169", false) + numBot.ToString("D2"));
		} else {
			return string.Format("{0} {1}", Localizer.String("gr_138", false), UnityEngine.Random.Range(0, 1000).ToString("D3"));
		}
	}

	/// <summary>
	/// Remembers the last friend-invite URL so the same link is handled only once.
	/// </summary>
	private static string lastProcessedUrl = string.Empty;

	public static bool ParseFriendInvite(out string friendId, out string displayName) {
		friendId = null;
		displayName = null;

		var url = AndroidDeepLink.GetURL();

		if (!string.Equals(url, "null") && !string.Equals(url, lastProcessedUrl)) {
			var id = AndroidDeepLink.GetValueInString("friendId");
			var name = AndroidDeepLink.GetValueInString("displayName");
			// The URL is recorded before its values are checked, so a link with a missing id or
			// name is not retried.
			lastProcessedUrl = url;

			if (!string.IsNullOrEmpty(id) && !string.Equals(id, "null") && !string.IsNullOrEmpty(name)) {
				friendId = id;
				displayName = name;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Unlike ParseFriendInvite, there is no last-URL check, so a valid lobby link is reported on
	/// every call while it stays current.
	/// </summary>
	public static bool ParseLobbyInvite(out string lobbyId) {
		lobbyId = null;

		var url = AndroidDeepLink.GetURL();

		if (!string.Equals(url, "null")) {
			var id = AndroidDeepLink.GetValueInString("lobbyId");
			if (!string.IsNullOrEmpty(id) && LobbyManager.Instance().IsValidGameLobbyId(id)) {
				lobbyId = id;
				return true;
			}
		}

		return false;
	}
}
