/*
 * Keeps three persisted deadlines: the prize, rewarded videos and the special offer. Awake reads
 * each one from PlayerPrefs, and each SetNew method restarts one deadline as now plus some minutes
 * and writes it back. Every check compares a stored deadline against UnbiasedTime.Instance.Now(),
 * not the system clock. Awake also publishes the component as the static instance that Instance()
 * returns, so Instance() stays null until some TorrinexTimer has woken.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class TorrinexTimer : MonoBehaviour {

    
    private DateTime prizeTime;
    private DateTime rewardedVidsTime;
    private DateTime specialOfferTime;
    static TorrinexTimer torrinexTimer;

    void Awake()
    {
        // A key that was never written reads as "0" and falls back to now, so on first launch
        // every deadline has already been reached.
        prizeTime = ReadTimestamp("prizeTime", UnbiasedTime.Instance.Now());
        rewardedVidsTime = ReadTimestamp("rewardedVidsTime", UnbiasedTime.Instance.Now());
        specialOfferTime = ReadTimestamp("specialOfferTime", UnbiasedTime.Instance.Now());
        torrinexTimer = this;
    }

    public static TorrinexTimer Instance()
    {
        return torrinexTimer;
    }

    public void SetNewPrizeTime(float mins)
    {
        prizeTime = UnbiasedTime.Instance.Now().AddMinutes(mins);
        WriteTimestamp("prizeTime", prizeTime);
    }

    public bool PrizeAvailable()
    {
        if ((prizeTime - UnbiasedTime.Instance.Now()).TotalSeconds <= 0)
        {
            return true;
        }
        return false;
    }

    public float GetTimeLeft()
    {
        return (float)(prizeTime - UnbiasedTime.Instance.Now()).TotalSeconds;
    }
    
    public string GetTimerString()
    {
        TimeSpan time = prizeTime - UnbiasedTime.Instance.Now();
        // Only the Hours component is printed, so a span of a day or more loses its days: 1 day 2
        // h 5 min 9 s prints as 2:05:09.
        return string.Format("{0}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
    }

    public void SetNewRewardedAdsTime(float mins)
    {
        rewardedVidsTime = UnbiasedTime.Instance.Now().AddMinutes(mins);
        WriteTimestamp("rewardedVidsTime", rewardedVidsTime);
    }

    public bool RewardedAdsAvailable()
    {
        if ((rewardedVidsTime - UnbiasedTime.Instance.Now()).TotalSeconds <= 0)
        {
            return true;
        }
        return false;
    }

    public string GetRATimerString()
    {
        TimeSpan time = rewardedVidsTime - UnbiasedTime.Instance.Now();
        return string.Format("{0}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
    }

    private DateTime ReadTimestamp(string key, DateTime defaultValue)
    {
        
        // Values are stored as the decimal string of DateTime.ToBinary, which keeps the DateTime
        // Kind. A stored string that is not a number makes Convert.ToInt64 throw.
        Int64 value = Convert.ToInt64(PlayerPrefs.GetString(key, "0"));
        if (value == 0)
        {
            return defaultValue;
        }

        return DateTime.FromBinary(value);
    }

    private void WriteTimestamp(string key, DateTime time)
    {
        PlayerPrefs.SetString(key, time.ToBinary().ToString());
    }

    public void SetNewSOTime(float mins)
    {
        specialOfferTime = UnbiasedTime.Instance.Now().AddMinutes(mins);
        WriteTimestamp("specialOfferTime", specialOfferTime);
    }

    public bool SpecialOfferAvailable()
    {
        // This check runs the other way from the other two: the offer counts as available only
        // while its deadline is still in the future.
        if ((specialOfferTime - UnbiasedTime.Instance.Now()).TotalSeconds <= 0)
        {
            return false;
        }
        return true;
    }

    public float GetSOTimeLeft()
    {
        return (float)(specialOfferTime - UnbiasedTime.Instance.Now()).TotalSeconds;
    }

    public string GetSOTimerString()
    {
        TimeSpan time = specialOfferTime - UnbiasedTime.Instance.Now();
        return string.Format("{0}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
    }
}
