/*
 * Builds the tutorial scene from the battle scenes' map, loot HUD and bots, then a TutorialManager
 * whose prompt fields are filled with hidden prompt objects under the UI canvas. Each prompt's OK
 * button calls AdvanceTutorial with a fixed step number. The manager also gets the HUD's SMG
 * animator and player counter, and the arena's start and loot positions, so the arena must be set
 * by the time those are read.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Start {
	// The tutorial: the battle map's floor, HUD and bots on a TutorialArena, run by TutorialManager,
	// whose prompts each move it on a step with their button.
	public static partial class Scenes {
		static partial void BuildTutorial() {
			// Cleared first so no arena left from an earlier scene build reaches BuildBots or the
			// positions below.
			arena = null;
			BuildMap(Scene<TutorialArena>("Arena", 901), 0);
			BuildLootHud();
			BuildBots(arena);

			TutorialManager tutorial = Scene<TutorialManager>("TutorialManager", 903);
			UIManager ui = UIManager.Instance();
			Transform c = ui.GetComponentInChildren<Canvas>().transform;
			// The steps passed are 1, 3, 5, 7, 9, 10 and 12: each button sends the number fixed
			// here, whatever step the manager is on.
			Build.Set(tutorial, "prompt1", Prompt(c, tutorial, 1, "Prompt1", "Move with the left stick."));
			Build.Set(tutorial, "prompt2", Prompt(c, tutorial, 3, "Prompt2", "Aim and shoot with the right stick."));
			Build.Set(tutorial, "prompt3", Prompt(c, tutorial, 5, "Prompt3", "Pick up an SMG."));
			Build.Set(tutorial, "prompt4", Prompt(c, tutorial, 7, "Prompt4", "Pick up two pieces of armour."));
			GameObject prompt5 = Build.Obj("Prompt5", c, false);
			Build.Set(tutorial, "prompt5", prompt5);
			Build.Set(tutorial, "prompt5_a", Prompt(prompt5.transform, tutorial, 9, "A", "Loot lies all over the map."));
			Build.Set(tutorial, "prompt5_b", Prompt(prompt5.transform, tutorial, 10, "B", "Bots are coming: fight them and stay inside the zone!"));
			GameObject prompt6 = Prompt(c, tutorial, 12, "Prompt6", "Tutorial complete!");
			Build.Set(tutorial, "prompt6", prompt6);
			Build.Set(tutorial, "firstTutObj", Build.Label(prompt6.transform, "First", "Now play your first match.").gameObject);
			Build.Set(tutorial, "otherTutObj", Build.Label(prompt6.transform, "Other", "Back to the menu.").gameObject);
			// Explicit casts: smgSlot must hold a Component and playerCountRemaining a Text, or
			// InvalidCastException is thrown.
			Build.Set(tutorial, "smgAnimator", ((Component)Get(ui, "smgSlot")).GetComponent<Animator>());
			GameObject counter = ((Text)Get(ui, "playerCountRemaining")).gameObject;
			counter.SetActive(false);
			Build.Set(tutorial, "playerCounter", counter);

			Transform positions = arena.transform;
			Transform start = Build.Obj("StartPosition", positions).transform;
			start.position = new Vector3(-10, 0, -10);
			tutorial.startPosition = start;
			tutorial.zoneStartPosition = Build.Obj("ZoneStartPosition", positions).transform;
			foreach (string f in new[] { "origin", "forward", "right" }) {
				// Looks up arena children named origin, forward and right for lootOrigin,
				// lootForward and lootRight; Transform.Find gives null for a missing child.
				Build.Set(tutorial, "loot" + char.ToUpper(f[0]) + f.Substring(1), positions.Find(f));
			}
			// Activated last, after every field and position above has been set.
			tutorial.gameObject.SetActive(true);
		}

		// A prompt, hidden until its step: its text and the button that moves the tutorial on.
		static GameObject Prompt(Transform parent, TutorialManager tutorial, int step, string name, string text) {
			GameObject prompt = Build.Obj(name, parent, false);
			Build.Label(prompt.transform, "Text", text);
			// step is a parameter of this call, so each prompt's lambda keeps its own number.
			Build.Button(prompt.transform, "Next", "OK", () => tutorial.AdvanceTutorial(step));
			return prompt;
		}
	}
}
