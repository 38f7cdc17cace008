/*
 * Boots fresh and checks menu behaviour: moving between the start and character menus, cleaning
 * the player name, locking difficulties behind trophies, and three components built by hand. Shown
 * reads a menu's root object from Scenes, so a test can check that the manager's current menu and
 * what is actually active agree.
 */
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests {
	static bool Shown(MenuType type) {
		return Scenes.menuRoots[type].gameObject.activeSelf;
	}

	static void Begin() {
		Boot.Fresh();
		// A short wait lets the start menu appear before anything is clicked.
		Commands.Run("wait 0.1");
	}

	[Fact]
	public void StartMenuToCharacterMenuAndBack() {
		Begin();
		Assert.True(Shown(MenuType.START));
		Commands.Run("click Character");
		Assert.Equal(MenuType.CHARACTER, MenusManager.Instance().GetCurMenuType());
		Assert.True(Shown(MenuType.CHARACTER) && !Shown(MenuType.START));
		Commands.Run("key Escape");
		Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
		Assert.True(Shown(MenuType.START) && !Shown(MenuType.CHARACTER));
	}

	[Fact]
	public void PlayerNameIsCutTo16AndLosesBadWordsAndTagsAndEmptyBecomesRandom() {
		Begin();
		Commands.Run("type PlayerName <b>shit</b> <color=red>x</color>");
		// The name is cut to 16 characters first, leaving "<b>shit</b> <col"; then the bad word
		// becomes four stars and the b and /b inside the brackets go, giving "<>****<> <col".
		Assert.Equal("<>****<> <col", PlayerPrefs.GetString("playerName"));
		Commands.Run("type PlayerName   ");
		// A name of spaces only counts as empty and becomes Soldier with three digits.
		Assert.Matches("^Soldier [0-9]{3}$", PlayerPrefs.GetString("playerName"));
	}

	[Fact]
	public void HardAndProStayLockedUntilTheTrophiesAllowThem() {
		Begin();
		PlayerPrefs.SetInt("hasPlayedFirstGame", 1);
		Commands.Run("click Offline");
		Commands.Run("click Play");
		Commands.Run("click Solo");
		// With no trophies Hard's button is covered, and the click's result says so.
		Assert.StartsWith("covered", Commands.Run("click Hard"));
		TrophiesManager.trophyUnlocked = 1;
		// The difficulty panel is shown again after the trophy count changes and before Hard is
		// clicked.
		DifficultySelect.Instance().Show(false);
		Assert.StartsWith("covered", Commands.Run("click Pro"));
		// An empty result means the click went through and Hard was chosen.
		Assert.Equal("", Commands.Run("click Hard"));
		Assert.Equal(Difficulty.HARD, GameController.difficulty);
	}

	// A ping problem panel hidden before its shrink begins shows its end pose when shown again, not a zero scale.
	[Fact]
	public void PingProblemPanelHiddenEarlyComesBackAtItsEndPose() {
		Begin();
		// Built inactive, so the rect transform can be set on the scaler before the panel is first
		// enabled.
		GameObject panel = Build.Obj("PingProblem", null, false);
		RectTransform rect = panel.AddComponent<RectTransform>();
		rect.anchoredPosition = new Vector2(10, 50);
		Build.Set(panel.AddComponent<PingProblemScaler>(), "rectTransform", rect);
		panel.SetActive(true);
		Commands.Run("wait 1");
		panel.SetActive(false);
		panel.SetActive(true);
		Assert.Equal(Vector3.one * 0.5f, rect.localScale);
		Assert.Equal(new Vector2(10, 0), rect.anchoredPosition);
	}

	// A text switcher over an empty text shows its options alone, one after the other.
	[Fact]
	public void TextSwitcherOverAnEmptyTextShowsOnlyItsOptions() {
		Begin();
		GameObject go = Build.Obj("Switcher", null, false);
		TextSwitcher switcher = go.AddComponent<TextSwitcher>();
		Text text = Build.Label(go.transform, "Text", "");
		// All fields are set while the object is inactive; with a one-second period, each
		// one-second wait below covers one period.
		Build.Set(switcher, "texts", new[] { "a", "b" });
		Build.Set(switcher, "period", 1f);
		Build.Set(switcher, "text", text);
		go.SetActive(true);
		for (int i = 0; i < 3; ++i) {
			Commands.Run("wait 1");
			Assert.Contains(text.text, new[] { "a", "b" });
		}
	}

	[Fact]
	public void MainSceneLoadedAgainKeepsOneMenuArena() {
		Begin();
		SceneManager.LoadScene("Main");
		Commands.Run("wait 0.1");
		// Loading Main a second time must leave exactly one MenuArena, and that one must be the
		// instance.
		Assert.Same(MenuArena.Instance(), Assert.Single(Object.FindObjectsOfType<MenuArena>()));
	}
}
