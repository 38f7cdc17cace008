/*
 * Shows and sells four upgrade tracks (speed, armor, ammo, coin multiplier). Their levels and the
 * gem balance are static GameController fields. UpdateUI redraws the stars, next-level prices, buy
 * buttons, affordability markers and gem count from that shared state. It runs whenever the
 * component is enabled and after every successful purchase. Each Upgrade...Pressed handler checks
 * the level cap of 5 and the gem balance, then charges and upgrades, and UpgradeSuccess saves and
 * refreshes. All four tracks share one price table, indexed by the track's current level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeBar : MonoBehaviour
{
    /// <summary>
    /// Each track has two star arrays that are always lit the same way. UpdateUI reads indices 0 to
    /// 4, so every array needs at least five images.
    /// </summary>
    [SerializeField] private Image[] speedStars1;
    [SerializeField] private Image[] speedStars2;
    [SerializeField] private Image[] armorStars1;
    [SerializeField] private Image[] armorStars2;
    [SerializeField] private Image[] ammoStars1;
    [SerializeField] private Image[] ammoStars2;
    [SerializeField] private Image[] coinsStars1;
    [SerializeField] private Image[] coinsStars2;
    /// <summary>
    /// Cost of the next level, indexed by the current level: price[0] buys level 1 and price[4]
    /// buys level 5. All four tracks share it, and it is read only while a level is below 5, so
    /// five entries cover every lookup.
    /// </summary>
    [SerializeField] public int[] price;
    [SerializeField] private Text speedCost;
    [SerializeField] private Text armorCost;
    [SerializeField] private Text ammoCost;
    [SerializeField] private Text coinsCost;
    [SerializeField] private Text gemsText;
    [SerializeField] private GameObject speedPanel;
    [SerializeField] private GameObject armorPanel;
    [SerializeField] private GameObject ammoPanel;
    [SerializeField] private GameObject coinsPanel;
    [SerializeField] private GameObject speedButton;
    [SerializeField] private GameObject armorButton;
    [SerializeField] private GameObject ammoButton;
    [SerializeField] private GameObject coinsButton;
    /// <summary>
    /// Affordability markers. Each is shown only when its track is below level 5 and the gem
    /// balance covers the track's next price.
    /// </summary>
    [SerializeField] private GameObject speedEnabled;
    [SerializeField] private GameObject armorEnabled;
    [SerializeField] private GameObject ammoEnabled;
    [SerializeField] private GameObject coinMultEnabled;

    /// <summary>
    /// Refreshes every time the panel becomes active, so levels or gems that changed while it was
    /// hidden are picked up.
    /// </summary>
    private void OnEnable()
    {
        UpdateUI();
    }

    public void UpdateUI()
    {
        // Star i is lit when the level is at least i + 1. For example, speed level 3 lights stars
        // 0, 1 and 2 in both arrays and leaves 3 and 4 dark, and level 0 lights none.
        for (var i = 0; i < 5; i++)
        {
            speedStars1[i].enabled = (GameController.speedLevel >= i + 1);
            speedStars2[i].enabled = (GameController.speedLevel >= i + 1);
            armorStars1[i].enabled = (GameController.armorLevel >= i + 1);
            armorStars2[i].enabled = (GameController.armorLevel >= i + 1);
            ammoStars1[i].enabled = (GameController.ammoLevel >= i + 1);
            ammoStars2[i].enabled = (GameController.ammoLevel >= i + 1);
            coinsStars1[i].enabled = (GameController.coinMultLevel >= i + 1);
            coinsStars2[i].enabled = (GameController.coinMultLevel >= i + 1);
        }

        // cost Text
        if (GameController.speedLevel >= 5)
        {
            // At level 5 or above the track is maxed: the price label is blanked and the buy
            // button hidden. The else branch indexes price by level, so it must only run below 5.
            speedCost.text = string.Empty;
            speedButton.SetActive(false);
        }
        else
        {
            speedCost.text = price[GameController.speedLevel].ToString();
            speedButton.SetActive(true);
        }

        if (GameController.armorLevel >= 5)
        {
            armorCost.text = string.Empty;
            armorButton.SetActive(false);
        }
        else
        {
            armorCost.text = price[GameController.armorLevel].ToString();
            armorButton.SetActive(true);
        }

        if (GameController.ammoLevel >= 5)
        {
            ammoCost.text = string.Empty;
            ammoButton.SetActive(false);
        }
        else
        {
            ammoCost.text = price[GameController.ammoLevel].ToString();
            ammoButton.SetActive(true);
        }

        if (GameController.coinMultLevel >= 5)
        {
            coinsCost.text = string.Empty;
            coinsButton.SetActive(false);
        }
        else
        {
            coinsCost.text = price[GameController.coinMultLevel].ToString();
            coinsButton.SetActive(true);
        }


        // enabled stars
        if (GameController.speedLevel < 5 && GameController.numGems >= price[GameController.speedLevel])
        {
            // The level test comes before the gem test, so the && short-circuits and price is
            // never indexed at level 5. Example: 30 gems against price[2] = 25 at speed level 2
            // shows the marker, while 20 gems hides it.
            speedEnabled.SetActive(true);
        }
        else
        {
            speedEnabled.SetActive(false);
        }

        if (GameController.armorLevel < 5 && GameController.numGems >= price[GameController.armorLevel])
        {
            armorEnabled.SetActive(true);
        }
        else
        {
            armorEnabled.SetActive(false);
        }

        if (GameController.ammoLevel < 5 && GameController.numGems >= price[GameController.ammoLevel])
        {
            ammoEnabled.SetActive(true);
        }
        else
        {
            ammoEnabled.SetActive(false);
        }

        if (GameController.coinMultLevel < 5 && GameController.numGems >= price[GameController.coinMultLevel])
        {
            coinMultEnabled.SetActive(true);
        }
        else
        {
            coinMultEnabled.SetActive(false);
        }

        // gems text
        gemsText.text = GameController.numGems.ToString();
    }

    public void UpgradeSpeedPressed()
    {
        // A maxed track returns silently here, with no sound, unlike the not-enough-gems case
        // below.
        if (GameController.speedLevel >= 5)
            return;
        if (GameController.numGems >= price[GameController.speedLevel])
        {
            // The charge is passed to GetGems as a negative amount and read before UpgradeSpeed is
            // called, so it uses the price of the level being bought.
            GameController.GetGems(price[GameController.speedLevel] * -1);
            GameController.UpgradeSpeed();
            UpgradeSuccess();
        }
        else
        {
            // When the player can't afford it, only an error sound plays; nothing is spent,
            // upgraded or saved.
            SoundManager.PlaySound2D(GameSound.Menu_Error, 1f);
        }
    }

    /// <summary>
    /// Same flow as UpgradeSpeedPressed, applied to the armor level.
    /// </summary>
    public void UpgradeArmorPressed()
    {
        if (GameController.armorLevel >= 5)
            return;
        if (GameController.numGems >= price[GameController.armorLevel])
        {
            GameController.GetGems(price[GameController.armorLevel] * -1);
            GameController.UpgradeArmor();
            UpgradeSuccess();
        }
        else
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error, 1f);
        }
    }

    /// <summary>
    /// Same flow as UpgradeSpeedPressed, applied to the ammo level.
    /// </summary>
    public void UpgradeAmmoPressed()
    {
        if (GameController.ammoLevel >= 5)
            return;
        if (GameController.numGems >= price[GameController.ammoLevel])
        {
            GameController.GetGems(price[GameController.ammoLevel] * -1);
            GameController.UpgradeAmmo();
            UpgradeSuccess();
        }
        else
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error, 1f);
        }
    }

    /// <summary>
    /// Same flow as UpgradeSpeedPressed, applied to the coin multiplier level.
    /// </summary>
    public void UpgradeCoinPressed()
    {
        if (GameController.coinMultLevel >= 5)
            return;
        if (GameController.numGems >= price[GameController.coinMultLevel])
        {
            GameController.GetGems(price[GameController.coinMultLevel] * -1);
            GameController.UpgradeCoinMult();
            UpgradeSuccess();
        }
        else
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error, 1f);
        }
    }

    /// <summary>
    /// Saves the new level and balance first, then redraws stars, prices and markers to reflect the
    /// spend, then plays the purchase sound.
    /// </summary>
    private void UpgradeSuccess()
    {
        GameController.Save();
        UpdateUI();
        SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing, 1f);
    }

    /// <summary>
    /// The test admits every level from 0 to 5, so the panel also opens for a maxed track.
    /// </summary>
    public void OpenSpeedPanel()
    {
        if (GameController.speedLevel < 6)
        {
            speedPanel.SetActive(true);
        }
    }

    public void OpenArmorPanel()
    {
        if (GameController.armorLevel < 6)
        {
            armorPanel.SetActive(true);
        }
    }

    public void OpenAmmoPanel()
    {
        if (GameController.ammoLevel < 6)
        {
            ammoPanel.SetActive(true);
        }
    }

    public void OpenCoinsPanel()
    {
        if (GameController.coinMultLevel < 6)
        {
            coinsPanel.SetActive(true);
        }
    }
}
