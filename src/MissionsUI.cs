using UnityEngine;

public class MissionsUI : MonoBehaviour {

    [SerializeField] MissionSlot[] missions;
    float nextTimerUpdate;

    void OnEnable() {
        // populate each slot with the current mission (or null itf not started)
        for(int i=0; i < missions.Length; i++) {
            // Slots are matched to missions by their slot field, not by array index.
            missions[i].Populate(MissionsManager.Instance().GetActiveMission(missions[i].slot));
        }
    }

    void Update() {
        if(Time.time > nextTimerUpdate) {
            for(int i=0; i< missions.Length; i++) {
                missions[i].UpdateTimer();
            }
            // Timers are refreshed four times a second instead of every frame, which is enough for
            // a display in minutes.
            nextTimerUpdate = Time.time + 0.25f;
        }
    }
}
