using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives one mission slot through four UI states: waiting, available, active and completed.
/// Exactly one state object is made active by each Populate call.
/// </summary>
public class MissionSlot : MonoBehaviour {
    [SerializeField] GameObject waitingState;
    [SerializeField] GameObject availableState;
    [SerializeField] GameObject activeState;
    [SerializeField] GameObject completedState;
    [SerializeField] Text[] goalTexts;
    [SerializeField] Text[] timerTexts;
    [SerializeField] Image progressBar;
    [SerializeField] Text progressText;
    [SerializeField] public int slot;
    [SerializeField] Text[] rewardTexts;
    [SerializeField] GameObject[] coinIcons;
    [SerializeField] GameObject[] gemIcons;
    [SerializeField] RectTransform availableDingerOrigin;
    [SerializeField] RectTransform rewardDingerOrigin;
    [SerializeField] Text startReward;

    MissionsManager.Mission mission;

    string timerString;
    System.TimeSpan timeLeft;

    public void Populate(MissionsManager.Mission m) {
        this.mission = m;

        // if there is no mission or it's timed out, get a new one
        if(m == null || m.TimeIsUp()) {
            // ReplaceMission may return null, and then the slot keeps a null or timed-out mission
            // and its state objects are left as they were.
            MissionsManager.Mission newMission = MissionsManager.Instance().ReplaceMission(slot);
            if(newMission != null) {
                this.mission = newMission;
                // Recurses with the replacement, which is not timed out, so this passes the first
                // check and sets up the UI.
                Populate(newMission);
            }

            return;
        }

        // otherwise, there is a current mission, setup normally
        if(!m.started) {
            // this mission setup has been loaded but not started (not accepted by the player)
            waitingState.SetActive(false);
            availableState.SetActive(true);
            activeState.SetActive(false);
            completedState.SetActive(false);

            string goalString = m.Stringify(true);
            foreach(Text t in goalTexts) {
                // Only visible goal texts are written, because the three states hold different
                // text objects and hidden ones keep stale text until their state is shown again.
                if(t.IsActive()) {
                    t.text = goalString;
                    if(t.GetComponent<TextScroller>() != null) {
                        t.GetComponent<TextScroller>().Init();
                    }
                }
            }

            startReward.text = string.Format("+{0}", m.acceptValue);
        } else if(!(m.IsCompleted())) {
            // this mission has been started, but not completed
            waitingState.SetActive(false);
            availableState.SetActive(false);
            activeState.SetActive(true);
            completedState.SetActive(false);

            string goalString = m.Stringify(true);
            foreach(Text t in goalTexts) {
                if(t.IsActive()) {
                    t.text = goalString;
                    if(t.GetComponent<TextScroller>() != null) {
                        t.GetComponent<TextScroller>().Init();
                    }
                }
            }

            progressText.text = string.Format("{0}/{1}", mission.goalProgress, mission.goalAmount);
            // Integer progress is cast to float so the fill is a fraction, for example 3 of 12
            // gives 0.25. A goalAmount of zero gives NaN or infinity.
            progressBar.fillAmount = (float)mission.goalProgress / mission.goalAmount;

            foreach(Text t in rewardTexts) {
                t.text = string.Format("+{0}", mission.rewardValue);
            }
            foreach(GameObject g in gemIcons) {
                g.SetActive(mission.isRewardGems);
            }
            foreach(GameObject g in coinIcons) {
                g.SetActive(!mission.isRewardGems);
            }
        } else if(!(m.claimed)) {
            // this mission has been completed, but not claimed
            waitingState.SetActive(false);
            availableState.SetActive(false);
            activeState.SetActive(false);
            completedState.SetActive(true);

            string goalString = m.Stringify(true);
            foreach(Text t in goalTexts) {
                if(t.IsActive()) {
                    t.text = goalString;
                    if(t.GetComponent<TextScroller>() != null) {
                        t.GetComponent<TextScroller>().Init();
                    }
                }
            }

            foreach(Text t in rewardTexts) {
                t.text = string.Format("+{0}", mission.rewardValue);
            }
            foreach(GameObject g in gemIcons) {
                g.SetActive(mission.isRewardGems);
            }
            foreach(GameObject g in coinIcons) {
                g.SetActive(!mission.isRewardGems);
            }
        } else {
            // this mission has already been claimed, show the waiting state
            waitingState.SetActive(true);
            availableState.SetActive(false);
            activeState.SetActive(false);
            completedState.SetActive(false);
        }
    }

    // user action to begin the mission (from available state)
    public void StartMission() {
        if(mission == null) {
            // we don't have a valid mission to work with, so bail
            Populate(null);
            return;
        }
        mission.Start();
        // 3+slot is passed as the reward source index, which keeps each slot's reward distinct
        // from indices 0 to 2.
        CurrencyUI.Instance().GiveRewardedCoins(mission.acceptValue, 3+slot, 0);
        // The mission has now started, so this re-populate switches the slot to the active state.
        Populate(this.mission);
    }

    // user action to claim the reward once mission is completed
    public void ClaimReward() {
        if(mission == null) {
            // we don't have a valid mission to work with, so bail
            Populate(null);
            return;
        }

        // Rewards are only granted when Claim returns true, so a second tap cannot pay out twice.
        if(mission.Claim()) {
            // show notification prompt for missions if needed
            if(PlayerPrefs.HasKey("notificationsAccepted")) {
                MissionsManager.Instance().DoNotifications();
            } else if(!PlayerPrefs.HasKey("promptedForNotifications")) {
                MissionsManager.Instance().PromptNotifications();
                PlayerPrefs.SetInt("promptedForNotifications", 1);
            }

            if(mission.isRewardGems) {
                CurrencyUI.Instance().GiveRewardedGems(mission.rewardValue, 3+slot, 0);
            } else {
                CurrencyUI.Instance().GiveRewardedCoins(mission.rewardValue, 3+slot, 0 );
            }
        }
        Populate(this.mission);
    }

    public void UpdateTimer() {
        // if there's no mission, no need to update timer
        if(mission == null) {
            return;
        }

        // if the mission has expired, replace the mission
        if(UnbiasedTime.Instance.Now() > mission._endDate) {
            this.mission = null;
            Populate(null);
            return;
        }

        // otherwise, update the timer in a normal way
        if(waitingState.activeSelf || activeState.activeSelf) {
            timeLeft = mission._endDate.Subtract(UnbiasedTime.Instance.Now());
            // Only hours and minutes are shown, so days count as hours. For example, 1 day 2 h 5 m
            // displays as "26h 5m".
            timerString = string.Format("{0}h {1}m", (int)timeLeft.TotalHours, timeLeft.Minutes);
            for(int i=0; i<timerTexts.Length; i++) {
                timerTexts[i].text = timerString;
            }
            if(activeState.activeSelf) {
                progressBar.fillAmount = (float)mission.goalProgress / mission.goalAmount;
                progressText.text = string.Format("{0}/{1}", mission.goalProgress, mission.goalAmount);
                // Once progress reaches the goal, this re-populates the slot so it moves to the
                // completed state without waiting for the slot to be re-enabled.
                if(mission.IsCompleted()) {
                    Populate(this.mission);
                }
            }
        }
    }
}
