/*
 * Builds the missions manager with its notification prompt, and a panel of three mission slots
 * under the start menu's content. The panel is found through menuRoots[MenuType.START], so
 * BuildMenus must run first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Start {
	// The missions: MissionsManager with its notifications prompt, and the start menu's panel of three
	// mission slots.
	public static partial class Scenes {
		/// <summary>
		/// This makes one same-named child per state; for example, Icons("Coin", active, completed)
		/// gives two Coin objects, [0] under active and [1] under completed.
		/// </summary>
		static GameObject[] Icons(string name, params GameObject[] states) {
			GameObject[] icons = new GameObject[states.Length];
			for (int i = 0; i < states.Length; ++i) icons[i] = Build.Obj(name, states[i].transform);
			return icons;
		}

		// A slot with its four states: waiting (claimed), available (not started), active and completed.
		static MissionSlot Slot(Transform parent, int n) {
			GameObject go = Build.Obj("Mission" + n, parent, false);
			MissionSlot slot = go.AddComponent<MissionSlot>();
			// The slot's index, from 0 to 2, is stored on it.
			slot.slot = n;
			GameObject waiting = Build.Obj("Waiting", go.transform, false);
			GameObject available = Build.Obj("Available", go.transform, false);
			GameObject active = Build.Obj("Active", go.transform, false);
			GameObject completed = Build.Obj("Completed", go.transform, false);
			Build.Set(slot, "waitingState", waiting);
			Build.Set(slot, "availableState", available);
			Build.Set(slot, "activeState", active);
			Build.Set(slot, "completedState", completed);
			// The text arrays follow their states' order: goals are available, active, completed;
			// timers are waiting, active; rewards are active, completed.
			Build.Set(slot, "goalTexts", new[] { Build.Label(available.transform, "Goal", ""), Build.Label(active.transform, "Goal", ""), Build.Label(completed.transform, "Goal", "") });
			Build.Set(slot, "timerTexts", new[] { Build.Label(waiting.transform, "Timer", ""), Build.Label(active.transform, "Timer", "") });
			Build.Set(slot, "startReward", Build.Label(available.transform, "StartReward", ""));
			// Start and Claim are bound to this slot's own methods.
			Build.Button(available.transform, "Start", "Start", slot.StartMission);
			Build.Set(slot, "progressBar", Build.Obj("ProgressBar", active.transform).AddComponent<Image>());
			Build.Set(slot, "progressText", Build.Label(active.transform, "Progress", ""));
			Build.Set(slot, "rewardTexts", new[] { Build.Label(active.transform, "Reward", ""), Build.Label(completed.transform, "Reward", "") });
			Build.Set(slot, "coinIcons", Icons("Coin", active, completed));
			Build.Set(slot, "gemIcons", Icons("Gem", active, completed));
			Build.Button(completed.transform, "Claim", "Claim", slot.ClaimReward);
			go.SetActive(true);
			return slot;
		}

		static partial void BuildMissions(Transform canvas) {
			GameObject manager = Build.Obj("MissionsManager", canvas, false);
			MissionsManager missionsManager = manager.AddComponent<MissionsManager>();
			GameObject prompt = Build.Obj("NotificationPrompt", manager.transform, false);
			Build.Label(prompt.transform, "Message", "Get a notification when new missions are ready?");
			// The Yes and No buttons call the manager's AcceptNotifications and
			// DeclineNotifications.
			Build.Button(prompt.transform, "AcceptNotifications", "Yes", missionsManager.AcceptNotifications);
			Build.Button(prompt.transform, "DeclineNotifications", "No", missionsManager.DeclineNotifications);
			Build.Set(missionsManager, "notificationPrompt", prompt);
			manager.SetActive(true);

			GameObject panel = Build.Obj("Missions", menuRoots[MenuType.START], false);
			MissionsUI missionsUI = panel.AddComponent<MissionsUI>();
			// The three slots are numbered 0, 1 and 2, in array order.
			Build.Set(missionsUI, "missions", new[] { Slot(panel.transform, 0), Slot(panel.transform, 1), Slot(panel.transform, 2) });
			panel.SetActive(true);
		}
	}
}
