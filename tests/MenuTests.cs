using Start;
using UnityEngine;
using Xunit;

public class MenuTests {
	static bool Shown(MenuType type) {
		return Scenes.menuRoots[type].gameObject.activeSelf;
	}

	[Fact]
	public void StartMenuToCharacterMenuAndBack() {
		Boot.Fresh();
		Assert.True(Shown(MenuType.START));
		Commands.Run("click Character");
		Assert.Equal(MenuType.CHARACTER, MenusManager.Instance().GetCurMenuType());
		Assert.True(Shown(MenuType.CHARACTER) && !Shown(MenuType.START));
		Commands.Run("key Escape");
		Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
		Assert.True(Shown(MenuType.START) && !Shown(MenuType.CHARACTER));
	}

	[Fact]
	public void PlayerNameLosesBadWordsAndTagsAndEmptyBecomesRandom() {
		Boot.Fresh();
		Commands.Run("type PlayerName <b>shit</b> <color=red>x</color>");
		Assert.Equal("<>****<> <=red>x<>", PlayerPrefs.GetString("playerName"));
		Commands.Run("type PlayerName   ");
		Assert.Matches("^Soldier [0-9]{3}$", PlayerPrefs.GetString("playerName"));
	}
}
