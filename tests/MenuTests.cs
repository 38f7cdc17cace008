using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests {
	static bool Shown(MenuType type) {
		return Scenes.menuRoots[type].gameObject.activeSelf;
	}

	static void Begin() {
		Boot.Fresh();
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
		Assert.Equal("<>****<> <col", PlayerPrefs.GetString("playerName"));
		Commands.Run("type PlayerName   ");
		Assert.Matches("^Soldier [0-9]{3}$", PlayerPrefs.GetString("playerName"));
	}

	[Fact]
	public void HardAndProStayLockedUntilTheTrophiesAllowThem() {
		Begin();
		PlayerPrefs.SetInt("hasPlayedFirstGame", 1);
		Commands.Run("click Offline");
		Commands.Run("click Play");
		Commands.Run("click Solo");
		Assert.StartsWith("covered", Commands.Run("click Hard"));
		TrophiesManager.trophyUnlocked = 1;
		DifficultySelect.Instance().Show(false);
		Assert.StartsWith("covered", Commands.Run("click Pro"));
		Assert.Equal("", Commands.Run("click Hard"));
		Assert.Equal(Difficulty.HARD, GameController.difficulty);
	}

	[Fact]
	public void MainSceneLoadedAgainKeepsOneMenuArena() {
		Begin();
		SceneManager.LoadScene("Main");
		Commands.Run("wait 0.1");
		Assert.Same(MenuArena.Instance(), Assert.Single(Object.FindObjectsOfType<MenuArena>()));
	}
}
