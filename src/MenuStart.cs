using UnityEngine;

/// <summary>
/// The start menu. DoStartStuff runs once the title animation is done: it offers the tutorial to
/// a player who has neither played nor skipped it, and makes the first deep-link check that lets
/// later focus and resume checks run.
/// </summary>
public class MenuStart : Menu
{
	[SerializeField]
	private GameObject spendNotification;

	[SerializeField]
	private GameObject tutorialPrompt;

	public override void OpenMenu()
	{
		base.OpenMenu();
		CurrencyUI.Instance().UpdateUI();
		JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.START);
	}

	public void DoStartStuff()
	{
		tutorialPrompt.SetActive(!GameController.HasDoneTutorial());
		StartCoroutine(ProcessDeepLink(true));
	}

	/// <summary>
	/// Marks the character button when the player can afford something there: the 100-coin prize
	/// or the 5-gem loot box.
	/// </summary>
	public void CheckSpendNotification()
	{
		spendNotification.SetActive(GameController.numCoins >= 100 || GameController.numGems >= 5);
	}
}
