/*
 * Shows the coin and gem totals and animates rewards into them; one instance survives scene loads
 * and is reachable through the static currencyUI field. GiveRewardedCoins and GiveRewardedGems
 * start a coroutine that spawns pooled CoinDinger objects flying from a chosen origin to the
 * matching counter. Each dinger credits one unit through the callback handed to its Go call, and
 * any rest is credited in one lump. Every credit calls UpdateUI, which reads the totals back from
 * GameController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyUI : MonoBehaviour
{
    [SerializeField]
    Text coinsText, gemsText;

    [SerializeField]
    GameObject canvas;
    [SerializeField]
    CoinDinger coinDingerObj;
    [SerializeField]
    CoinDinger gemDingerObj;
    [SerializeField]
    RectTransform coinDingerTarget, gemDingerTarget;
    [SerializeField]
    RectTransform[] dingerOrigin;
    [SerializeField]
    GameObject lootPanelButton;
    [SerializeField]
    MenuStart startMenuUI;

    public static CurrencyUI currencyUI;
    private Animation anim;
    
    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        currencyUI = this;
        anim = GetComponent<Animation>();
    }

    public static CurrencyUI Instance() { return currencyUI; }

    /// <summary>
    /// Also activates the canvas, so calling it while hidden makes the panel visible again.
    /// </summary>
    public void UpdateUI()
    {
        canvas.SetActive(true);
        
        coinsText.text = GameController.numCoins.ToString();
        gemsText.text = GameController.numGems.ToString();

        // If you've reached 100 coins for the first time, hide the panel
        if(GameController.numCoins >= 100)
            lootPanelButton.SetActive(false);

        startMenuUI.CheckSpendNotification();
    }

    public void Show(bool showing)
    {
        if(showing)
        {
            anim.Play();
            UpdateUI();
        }
        else
            canvas.SetActive(false);
    }

    #region CurrencyGiving

    public void GiveRewardedCoins(int amount, int originIndx = 0, float delay = 0)
    {
        StartCoroutine(giveCurrency(amount, false, originIndx, delay));
    }

    public void GiveRewardedGems(int amount, int originIndx = 0, float delay = 0)
    {
        StartCoroutine(giveCurrency(amount, true, originIndx, delay));
    }
     
    /// <summary>
    /// At most 40 dingers are shown; e.g. an amount of 100 spawns 40, one every 0.05 s (about 2 s),
    /// then credits the remaining 60 at once. Zero or negative amounts spawn nothing and credit
    /// nothing before the save.
    /// </summary>
    IEnumerator giveCurrency(int amount, bool premium, int originIndx, float delay)
    {
        if(delay > 0)
            yield return new WaitForSeconds(delay);

        int currencyShown = amount;
        if(currencyShown > 40)
        {
            currencyShown = 40;
        }
        int currencyGiven = 0;
        CoinDinger dinger = premium ? gemDingerObj : coinDingerObj;
        for (int i = 0; i < currencyShown; i++)
        {
            // originIndx must be a valid index into dingerOrigin.
            CoinDinger cd = ObjectPoolManager.CreatePooled(dinger.gameObject, dingerOrigin[originIndx].position, Quaternion.identity).GetComponent<CoinDinger>();
            // Reparenting to the template's parent and copying its scale puts the clone in the
            // same UI space as the template; the position is set again after reparenting.
            cd.transform.SetParent(dinger.transform.parent);
            cd.transform.localScale = dinger.transform.localScale;
            cd.transform.position = dingerOrigin[originIndx].position;
            cd.gameObject.SetActive(true);
            // premium is captured by the callback, so each arriving dinger credits one unit of its
            // own currency and refreshes the labels.
            cd.Go(dingerOrigin[originIndx].position, premium ? gemDingerTarget.position : coinDingerTarget.position, () =>
            {
                if (premium)
                {
                    GameController.GetGems(1);
                }
                else
                {
                    GameController.GetCoins(1);
                }

                UpdateUI();
            });
                        
            currencyGiven++;

            yield return new WaitForSeconds(0.05f);
        }

        // Only amounts above 40 leave a remainder here.
        if (currencyGiven < amount)
        {
            if (premium)
            {
                GameController.GetGems(amount - currencyGiven);
            }
            else
            {
                GameController.GetCoins(amount - currencyGiven);
            }

            UpdateUI();
        }

        GameController.Save();
    }

    #endregion
    
}
