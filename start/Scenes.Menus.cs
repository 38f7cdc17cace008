/*
 * Builds the first scene's menus and windows in code and wires their fields by name. NewMenu
 * stores each menu's Content transform in the shared menuRoots table, which BuildResults and
 * BuildMissions later look up, so those have to run after this. This method also moves the
 * Network/Offline switch that BuildNetwork puts under the canvas, so BuildNetwork must run first.
 * Each window, select and menu is made with Build.Obj's false flag and switched on only after its
 * fields are set; the six menus are switched on together near the end. Escape priorities rank the
 * back buttons, and the title animation's steps are scheduled by method name last.
 */
using System;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Start {
	// The first scene's menus: the sounds, MenusManager with each Menu under the canvas, the start
	// menu's content, the mode and difficulty choices and the windows over them.
	public static partial class Scenes {
		static partial void RegisterResourcesMenus() {
			Engine.RegisterResource("ServerSideSettings", () => new TextAsset(Data("ServerSideSettings.json")));
		}

		/// <summary>
		/// The menu gets a child named Content, and menuRoots maps its type to that child. A second
		/// menu of the same type would replace the first one's entry.
		/// </summary>
		static T NewMenu<T>(Transform canvas, string name, MenuType type) where T : Menu {
			T menu = Build.Obj(name, canvas, false).AddComponent<T>();
			menu.menuType = type;
			menu.menuObj = Build.Obj("Content", menu.transform, false);
			menuRoots[type] = menu.menuObj.transform;
			return menu;
		}

		// A button that Escape presses when it is the highest-priority active one.
		static Button Back(Transform parent, string name, string label, int priority, UnityEngine.Events.UnityAction onClick) {
			Button b = Build.Button(parent, name, label, onClick);
			b.gameObject.AddComponent<BackButton>().priority = priority;
			return b;
		}

		/// <summary>
		/// Names run from name0 to name(n-1); for example, Blanks(t, "TrophyIcon", 8) gives
		/// TrophyIcon0 to TrophyIcon7.
		/// </summary>
		static GameObject[] Blanks(Transform parent, string name, int n) {
			GameObject[] a = new GameObject[n];
			for (int i = 0; i < n; ++i) a[i] = Build.Obj(name + i, parent);
			return a;
		}

		static partial void BuildMenus(Transform canvas) {
			GameObject sounds = Build.Obj("SoundManager", null, false);
			SoundManager soundManager = sounds.AddComponent<SoundManager>();
			string[] names = Enum.GetNames(typeof(GameSound));
			AudioClip[] clips = new AudioClip[names.Length];
			// There is one clip per GameSound name, in Enum.GetNames order (ascending value). Each
			// clip is 44100 mono samples at 44100 Hz, which is one second.
			for (int i = 0; i < clips.Length; ++i) clips[i] = AudioClip.Create(names[i], 44100, 1, 44100, false);
			Build.Set(soundManager, "clips", clips);
			Build.Set(soundManager, "effectsSource", sounds.AddComponent<AudioSource>());
			Build.Set(soundManager, "loopSource", sounds.AddComponent<AudioSource>());
			sounds.SetActive(true);

			// The windows over every menu.
			GameObject stats = Build.Obj("StatsWindow", canvas, false);
			StatsWindow statsWindow = stats.AddComponent<StatsWindow>();
			GameObject statsBox = Build.Obj("Window", stats.transform, false);
			Build.Set(statsWindow, "window", statsBox);
			// Each string names a StatsWindow field and its label; the label capitalizes the first
			// letter, so easyWins becomes EasyWins and totalKills_On becomes TotalKills_On.
			foreach (string f in new[] { "firsts", "seconds", "thirds", "easyWins", "medWins", "hardWins", "proWins", "totalKills_On", "totalMatches_On", "totalKills_Off", "totalMatches_Off" }) {
				Build.Set(statsWindow, f, Build.Label(statsBox.transform, char.ToUpper(f[0]) + f.Substring(1), ""));
			}
			// Close has priority 3, below the alert's and confirmation's 4. With an alert open
			// over the stats window, Escape closes the alert first.
			Back(statsBox.transform, "Close", "Close", 3, () => statsBox.SetActive(false));
			stats.SetActive(true);

			GameObject alert = Build.Obj("AlertWindow", canvas, false);
			AlertWindow alertWindow = alert.AddComponent<AlertWindow>();
			GameObject alertBox = Build.Obj("Window", alert.transform, false);
			alertBox.AddComponent<CanvasGroup>();
			Build.Set(alertWindow, "window", alertBox);
			Build.Set(alertWindow, "titleText", Build.Label(alertBox.transform, "Title", ""));
			Build.Set(alertWindow, "text", Build.Label(alertBox.transform, "Message", ""));
			Back(alertBox.transform, "OK", "OK", 4, () => alertBox.SetActive(false));
			alert.SetActive(true);

			GameObject confirm = Build.Obj("ConfirmationWindow", canvas, false);
			ConfirmationWindow confirmationWindow = confirm.AddComponent<ConfirmationWindow>();
			GameObject confirmBox = Build.Obj("Window", confirm.transform, false);
			Build.Set(confirmationWindow, "window", confirmBox);
			Build.Set(confirmationWindow, "text", Build.Label(confirmBox.transform, "Message", ""));
			Back(confirmBox.transform, "OK", "OK", 4, () => confirmBox.SetActive(false));
			confirm.SetActive(true);

			// The menus.
			MenuStart start = NewMenu<MenuStart>(canvas, "StartMenu", MenuType.START);
			MenuCharacter character = NewMenu<MenuCharacter>(canvas, "CharacterMenu", MenuType.CHARACTER);
			MenuMatchOverMP matchOver = NewMenu<MenuMatchOverMP>(canvas, "MatchOverMenu", MenuType.MP_MATCH_OVER);
			MenuArSetup arSetup = NewMenu<MenuArSetup>(canvas, "ArSetupMenu", MenuType.AR_SETUP);
			MenuFriends friends = NewMenu<MenuFriends>(canvas, "FriendsMenu", MenuType.FRIENDS);
			MenuJoin join = NewMenu<MenuJoin>(canvas, "JoinMenu", MenuType.MP_JOIN);

			GameObject managerObj = Build.Obj("MenusManager", canvas, false);
			MenusManager manager = managerObj.AddComponent<MenusManager>();
			// This list must match the six menus made above and the activation loop further down;
			// a new menu needs adding in all three places.
			Build.Set(manager, "menus", new Menu[] { start, character, matchOver, arSetup, friends, join });
			managerObj.SetActive(true);

			// Play: the perk offer, then the game mode, then offline the difficulty.
			GameObject perk = Build.Obj("PerkPrompt", canvas, false);
			PerkPrompt perkPrompt = perk.AddComponent<PerkPrompt>();
			Build.Set(perkPrompt, "deathMenu", matchOver);
			perk.SetActive(true);

			GameObject modes = Build.Obj("GameModeSelect", canvas, false);
			GameModeSelect gameModeSelect = modes.AddComponent<GameModeSelect>();
			GameObject modesCanvas = Build.Obj("Canvas", modes.transform, false);
			Build.Set(gameModeSelect, "canvas", modesCanvas);
			// Only the Solo button also carries a SolosButton. Each button passes the GameType as
			// an int.
			Build.Button(modesCanvas.transform, "Solo", "Solo", () => gameModeSelect.SelectGameMode((int)GameType.SOLO)).gameObject.AddComponent<SolosButton>();
			Build.Button(modesCanvas.transform, "Duo", "Duo", () => gameModeSelect.SelectGameMode((int)GameType.DUO));
			Build.Button(modesCanvas.transform, "Squad", "Squad", () => gameModeSelect.SelectGameMode((int)GameType.SQUAD));
			// Priority 2 ranks this Back above the menus' own Back buttons (1) and below the
			// windows (3 and 4).
			Back(modesCanvas.transform, "Back", "Back", 2, gameModeSelect.Hide);
			modes.SetActive(true);

			GameObject difficulties = Build.Obj("DifficultySelect", canvas, false);
			DifficultySelect difficultySelect = difficulties.AddComponent<DifficultySelect>();
			GameObject difficultiesCanvas = Build.Obj("Canvas", difficulties.transform, false);
			Build.Set(difficultySelect, "canvas", difficultiesCanvas);
			Build.Set(difficultySelect, "deathMenu", matchOver);
			string[] levels = { "Easy", "Medium", "Hard", "Pro" };
			for (int i = 0; i < levels.Length; ++i) {
				// C# shares one for-loop variable across all iterations, and it ends at 4. Without
				// this copy, every button would pass 4 instead of 0 to 3.
				int d = i;
				Build.Button(difficultiesCanvas.transform, levels[i], levels[i], () => difficultySelect.SelectDifficulty(d));
			}
			// The locks cover their buttons.
			Build.Set(difficultySelect, "hardLockedButton", Build.Button(difficultiesCanvas.transform.Find("Hard"), "Locked", "Locked", null).gameObject);
			Build.Set(difficultySelect, "proLockedButton", Build.Button(difficultiesCanvas.transform.Find("Pro"), "Locked", "Locked", null).gameObject);
			Back(difficultiesCanvas.transform, "Back", "Back", 2, difficultySelect.Hide);
			difficulties.SetActive(true);

			// The start menu.
			Transform content = start.menuObj.transform;
			TitleAnim titleAnim = Build.Obj("Title", content).AddComponent<TitleAnim>();
			Build.Set(titleAnim, "startMenu", start);
			Build.Set(titleAnim, "ratePrompt", Build.Obj("RatePrompt", content, false));
			// This is the CanvasGroup added to the alert box when it was built.
			Build.Set(titleAnim, "alertWindow", alertBox.GetComponent<CanvasGroup>());

			PlayerNameSetter nameSetter = Build.Obj("PlayerNameSetter", content, false).AddComponent<PlayerNameSetter>();
			InputField nameField = Build.Input(nameSetter.transform, "PlayerName", nameSetter.OnValueEntered);
			nameField.characterLimit = 16;
			Build.Set(nameSetter, "inputField", nameField);
			nameSetter.gameObject.SetActive(true);

			Button play = Build.Button(content, "Play", "Play", null);
			// TutBut is added before the listener, so LaunchGame is bound to this button's
			// instance.
			TutBut tutBut = play.gameObject.AddComponent<TutBut>();
			Build.Set(tutBut, "perkPrompt", perkPrompt);
			play.onClick.AddListener(tutBut.LaunchGame);
			// The offline switch (made by the network part) is where a player chooses how to play.
			canvas.Find("Network/Offline").SetParent(content);

			GameObject tutorialPrompt = Build.Obj("TutorialPrompt", content, false);
			Build.Label(tutorialPrompt.transform, "Message", "Play the tutorial first?");
			// Both choices hide the prompt before passing the answer to TutBut: true for the
			// tutorial, false to skip it.
			Build.Button(tutorialPrompt.transform, "Tutorial", "Tutorial", () => { tutorialPrompt.SetActive(false); tutBut.OnPressed(true); });
			Build.Button(tutorialPrompt.transform, "Skip", "Skip", () => { tutorialPrompt.SetActive(false); tutBut.OnPressed(false); });
			Build.Set(start, "tutorialPrompt", tutorialPrompt);

			Button toCharacter = Build.Button(content, "Character", "Character", null);
			StartMenuTransitionButton transition = toCharacter.gameObject.AddComponent<StartMenuTransitionButton>();
			// Listeners run in the order they were added: the sound plays, then the transition.
			toCharacter.onClick.AddListener(transition.SwitchSound);
			toCharacter.onClick.AddListener(transition.DoTransition);
			// The notification label shows "!" and stays hidden until MenuStart shows it.
			GameObject spend = Build.Label(content, "SpendNotification", "!").gameObject;
			spend.SetActive(false);
			Build.Set(start, "spendNotification", spend);

			Build.Button(content, "Stats", "Stats", statsWindow.Open);

			GameObject scores = Build.Obj("BestScores", content, false);
			BestScoresUI bestScores = scores.AddComponent<BestScoresUI>();
			GameObject[] trophies = new GameObject[8];
			// The objects are named Trophy0 to Trophy7, and their texts read Trophy 1 to Trophy 8.
			for (int i = 0; i < trophies.Length; ++i) trophies[i] = Build.Label(scores.transform, "Trophy" + i, "Trophy " + (i + 1)).gameObject;
			Build.Set(bestScores, "trophies", trophies);
			Build.Set(bestScores, "trophyIcons", Blanks(scores.transform, "TrophyIcon", 8));
			Build.Set(bestScores, "xpTrophiesIcons", Blanks(scores.transform, "XpTrophyIcon", 8));
			Build.Set(bestScores, "curXPText", Build.Label(scores.transform, "CurrentXP", ""));
			Build.Set(bestScores, "killsFill", Build.Obj("XPFill", scores.transform).AddComponent<Image>());
			Build.Set(bestScores, "highScore", Build.Label(scores.transform, "BestXP", ""));
			Build.Set(bestScores, "rank", Build.Label(scores.transform, "Rank", ""));
			scores.SetActive(true);
			// The stats window is given the scores GameObject, while the GameController below gets
			// the BestScoresUI component.
			Build.Set(statsWindow, "bestScoresUI", scores);

			GameObject tips = Build.Obj("Tips", content, false);
			TipsManager tipsManager = tips.AddComponent<TipsManager>();
			Build.Set(tipsManager, "animator", tips.AddComponent<Animator>());
			Build.Set(tipsManager, "tipsText", Build.Label(tips.transform, "Tip", ""));
			Build.Button(tips.transform, "Next", "Next tip", tipsManager.Cycle);
			tips.SetActive(true);

			Button signIn = Build.Button(content, "SignInBG", null, null);
			signIn.onClick.AddListener(signIn.gameObject.AddComponent<SignInBG>().Dismiss);

			// The prototype entry lives under the same transform that is set as the friends list's
			// content.
			FriendEntry friendEntry = Build.Obj("FriendEntry", friends.menuObj.transform).AddComponent<FriendEntry>();
			Build.Set(friends, "protoEntry", friendEntry);
			Build.Set(friends, "content", friends.menuObj.transform);

			// Back to the start menu (a MenuSwitchButton's menu is START unless set).
			foreach (Menu menu in new Menu[] { character, friends }) {
				// Priority 1 is the lowest, so Escape reaches these only when no window or select
				// with a Back button is active. The click action comes from the MenuSwitchButton,
				// which has no menu set.
				Button back = Back(menu.menuObj.transform, "Back", "Back", 1, null);
				back.onClick.AddListener(back.gameObject.AddComponent<MenuSwitchButton>().OnClick);
			}

			foreach (Menu menu in new Menu[] { start, character, matchOver, arSetup, friends, join }) {
				menu.gameObject.SetActive(true);
			}

			// A GameController is optional here; if none is found, it is left unwired.
			GameController gameController = UnityEngine.Object.FindObjectOfType<GameController>();
			if (gameController != null) Build.Set(gameController, "bestScoresUI", bestScores);

			// The title animation's events.
			titleAnim.Invoke("ShotgunBang", 0.2f);
			titleAnim.Invoke("PlayMusic", 0.5f);
			titleAnim.Invoke("AlertWindowOn", 1f);
			titleAnim.Invoke("DoStartStuff", 1f);
		}
	}
}
