/*
 * Refreshes the best-scores panel each time it is enabled, reading the unlocked trophy index from
 * TrophiesManager and the saved "highScore" from PlayerPrefs. That one index drives which trophy,
 * trophy icons and XP icon are visible and which localized rank name is shown. High-score progress
 * is drawn as text and a fill bar against the current target XP.
 */
using UnityEngine;
using UnityEngine.UI;

public class BestScoresUI : MonoBehaviour {
	[SerializeField] private GameObject[] trophies;
	[SerializeField] private GameObject[] trophyIcons;
	[SerializeField] private GameObject[] xpTrophiesIcons;

	[SerializeField] private Text curXPText;
	[SerializeField] private Image killsFill;
	[SerializeField] private Text highScore;

	[SerializeField] private Text rank;

	public void OnEnable () {
		// Display Trophy
		for (int i = 0; i < trophies.Length; i++) {
			// Only the trophy whose index equals the unlocked index is shown; an index outside the
			// array hides them all.
			trophies[i].SetActive(i == TrophiesManager.trophyUnlocked);
		}
		// Display Trophy Icons
		for (int i = 0; i < trophyIcons.Length; i++) {
			// Icons up to and including the unlocked index are shown, e.g. index 2 shows icons 0,
			// 1 and 2.
			trophyIcons[i].SetActive(i <= TrophiesManager.trophyUnlocked);
		}
		for (int i = 0; i < xpTrophiesIcons.Length; i++) {
			// Both sides differ only by the same +1, so this shows just the icon at the unlocked
			// index.
			xpTrophiesIcons[i].SetActive(i+1 == TrophiesManager.trophyUnlocked + 1);
		}

		// Highscore
		int curTargetXp = TrophiesManager.Instance().GetCurrentTargetXP();
		int highScoreVal = PlayerPrefs.GetInt("highScore", 0);

		// Killprogress
		
		if (curTargetXp < 0) {
			// A negative target XP gets a full bar with no text.
			curXPText.text = string.Empty;
			killsFill.fillAmount = 1f;
		} else {
			curXPText.text = highScoreVal.ToString() + " / " + curTargetXp.ToString();
			// For example, a high score of 150 against a target of 300 fills the bar halfway.
			killsFill.fillAmount = (float) highScoreVal / curTargetXp;
		}
		
		highScore.text = Localizer.String("gr_13", true,
				new string[] { PlayerPrefs.GetInt("highScore", 0).ToString() });

		// Rank
		string rankName;
		// Indices 0 to 7 map in order to keys gr_57 to gr_64; any other index shows "--".
		if (TrophiesManager.trophyUnlocked == 7) {
			rankName = Localizer.String("gr_64", false, new string[0]);
		} else if (TrophiesManager.trophyUnlocked == 6) {
			rankName = Localizer.String("gr_63", false, new string[0]);
		} else if (TrophiesManager.trophyUnlocked == 5) {
			rankName = Localizer.String("gr_62", false, new string[0]);
		} else if (TrophiesManager.trophyUnlocked == 4) {
			rankName = Localizer.String("gr_61", false, new string[0]);
		} else if (TrophiesManager.trophyUnlocked == 3) {
			rankName = Localizer.String("gr_60", false, new string[0]);
		} else if (TrophiesManager.trophyUnlocked == 2) {
			rankName = Localizer.String("gr_59", false, new string[0]);
		} else if (TrophiesManager.trophyUnlocked == 1) {
			rankName = Localizer.String("gr_58", false, new string[0]);
		} else if (TrophiesManager.trophyUnlocked == 0) {
			rankName = Localizer.String("gr_57", false, new string[0]);
		} else {
			rankName = "--";
		}
		rank.text = Localizer.String("gr_56", true, new string[0]) + ": " + rankName;
	}
}
