/*
 * Character menu that shows currency, offers a rewarded video worth 20 coins and sells loot boxes
 * for gems. Opening refreshes the currency display and shows the video button only when an ad is
 * ready. It also greys out the prize below 100 coins and moves the menu tutorial on from status 1.
 * CheckDoTutorial moves the tutorial on from status 2, shows the upgrades tutorial and saves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuCharacter : Menu {
    static MenuCharacter menuCharacter;

    [SerializeField]
    LootBoxMenuController lootBox;

	void Awake()
    {
        base.Awake();
        menuCharacter = this;
    }

    [SerializeField]
    GameObject vidButton;

    [SerializeField]
    GameObject tutorialUpgrades;
    [SerializeField]
    GameObject DisabledPrize;
    [SerializeField]
    GameObject DisabledRare;
    [SerializeField]
    GameObject DisabledEpic;

    public static MenuCharacter Instance()
    {
        return menuCharacter;
    }

    public void GiveRewardedCoins(int amount)
    {
        CurrencyUI.Instance().GiveRewardedCoins(amount, 0, 0f);
    }

    public override void OpenMenu()
    {
        base.OpenMenu();
        CurrencyUI.Instance().UpdateUI();
        vidButton.SetActive(AdController.Instance().IsRewardedVideoAvailable());
        CheckCoins();

        if (GameController.menuTutorialStatus == 1)
        {
            GameController.IncrementMenuTutorialStatus();
        }

        JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.BOTTOM);
    }

    public override void CloseMenu()
    {
        base.CloseMenu();
    }

    public void PressedWatchCoinsAd()
    {
        AdController.Instance().ShowRewardedVideoAd(AdController.RewardID.COINS_20);
    }



    /// <summary>
    /// Grants 20 coins, confirms with the amount, and hides the video button until the next
    /// OpenMenu checks ad availability again.
    /// </summary>
    public void FinishedRewardedVideo()
    {
        GiveRewardedCoins(20);
        ConfirmationWindow.Instance().Open(Localizer.String("gr_77", false, "20"));
        vidButton.SetActive(false);
    }

    public void CheckDoTutorial()
    {
        if(GameController.menuTutorialStatus == 2)
        {
            GameController.IncrementMenuTutorialStatus();
            tutorialUpgrades.SetActive(true);
            GameController.Save();
        }
    }
    


    public void CheckCoins()
    {
        // Example: 99 coins shows the disabled prize overlay, 100 hides it.
        if(GameController.numCoins < 100)
        {
            DisabledPrize.SetActive(true);
        }
        else
        {
            DisabledPrize.SetActive(false);
        }
    }

    public void PressedOpenPrize()
    {
        
    }
    

    public void BuyLootBox(int type)
    {
        // Cost is 5 gems per type, except type 2, which costs 15 instead of 10. Example: type 1
        // costs 5, type 2 costs 15, type 3 costs 15.
        int gemCost = 5 * type;
        if (type == 2) gemCost = 15;
        // Short of gems: an error sound plays and the gem purchase screen opens, with nothing
        // spent.
        if (GameController.numGems < gemCost)
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error, 1f);
            Purchaser.Instance().ShowGems();
            return;
        }

        // Gems are taken and the display refreshed before the box is shown and opened.
        GameController.GetGems(-gemCost);
        CurrencyUI.Instance().UpdateUI();
        SoundManager.PlaySound2D(GameSound.Menu_GemCollect, 1f);
        lootBox.gameObject.SetActive(true);
        lootBox.Open(type, true);
    }
}
