/*
 * Runs a reward dialog that counts finished rewarded videos and adds one gem per video. adNum and
 * price both rise by one per finished video, and ShowFrame lights the frame matching adNum.
 * AcceptRewardedGems pays the accumulated price through CurrencyUI, resets the counters and closes
 * the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class WatchAgainMenu : MonoBehaviour
{

    [SerializeField]
    private GameObject watchAgainBG;

    [SerializeField]
    private GameObject[] frames;

    [SerializeField]
    private RectTransform frameEarned;

    [SerializeField]
    private GameObject closeButton;

    [SerializeField]
    private Text priceText;

    [SerializeField]
    private GameObject[] freeGemsButtons;

    private int adNum;
    private int price;
    
    // Use this for initialization
    void Start()
    {
        adNum = 0;
        price = 0;
    }

    public void Toggle()
    {
        watchAgainBG.SetActive(true);
        SoundManager.PlaySound2D(GameSound.Menu_Forward, 1.0f);
    }

    public void ShowFrame()
    {
        int framesLength = frames.Length;
        // Only the frame at index adNum is shown; once adNum reaches frames.Length, every frame is
        // hidden.
        for (int i = 0; i < framesLength; i++)
        {
            if (i == adNum)
            {
                frames[i].SetActive(true);
            }
            else
            {
                frames[i].SetActive(false);
            }
        }
    }

    public void PressedWatchAd()
    {
        // Only requests the FREE_GEMS ad; no counters change here.
        AdController.Instance().ShowRewardedVideoAd(AdController.RewardID.FREE_GEMS);
        SoundManager.PlaySound2D(GameSound.Menu_Forward, 1.0f);
    }

    public void FinishedRewardedVideo()
    {
        watchAgainBG.SetActive(true);
        adNum++;
        price++;
        // The close button is hidden while an earned reward waits to be accepted.
        closeButton.SetActive(false);
        priceText.text = price.ToString();
        frameEarned.gameObject.SetActive(true);

        // After any watched ad the free-gem buttons are hidden and a 180-second wait is set
        // through TorrinexTimer.
        if (adNum >= 1)
        {
            TorrinexTimer.Instance().SetNewRewardedAdsTime(180f);

            foreach(GameObject go in freeGemsButtons)
            {
                go.SetActive(false);
            }
        }
    }

    public void AcceptRewardedGems()
    {
        // The accumulated price is paid before the counters reset. With price 0 the counters are
        // kept and the dialog still closes.
        CurrencyUI.Instance().GiveRewardedGems(price, 0, 0.0f);
        if (price >= 1)
        {
            adNum = 0;
            price = 0;
        }
        Dismiss();
    }

    public void Dismiss()
    {
        watchAgainBG.SetActive(false);
        SoundManager.PlaySound2D(GameSound.Menu_Back, 1.0f);
    }
}
