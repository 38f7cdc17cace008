/*
 * Persistent difficulty picker reached through a static instance. Show displays lock overlays from
 * the trophy count and remembers whether it was opened from the match-over menu. SelectDifficulty
 * stores the choice in GameController and hides itself, then either restarts through that menu or
 * joins a random game.
 */
using UnityEngine;

public class DifficultySelect : MonoBehaviour
{
    [SerializeField]
    GameObject canvas;
    [SerializeField]
    MenuMatchOverMP deathMenu;
    [SerializeField]
    GameObject hardLockedButton, proLockedButton;


    private static DifficultySelect _instance;
    private bool inDM;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _instance = this;
    }

    public static DifficultySelect Instance() { return _instance; }

    public void Show(bool inDM)
    {
        SoundManager.PlayMenuSoundStatic(true);

        // Show locked button if your TrophyUnlocked state is less than required.
        hardLockedButton.SetActive(TrophiesManager.trophyUnlocked < 1);

        // Pro stays locked until trophyUnlocked reaches 4, while hard unlocks at 1.
        proLockedButton.SetActive(TrophiesManager.trophyUnlocked < 4);

        this.inDM = inDM;
        canvas.SetActive(true);
    }

    public void Hide()
    {
        canvas.SetActive(false);
    }

    public void SelectDifficulty(int difficulty)
    {
        // The int from the button is cast straight to Difficulty, so it must match an enum value.
        GameController.difficulty = (Difficulty)difficulty;
        Hide();
        if (inDM)
        {
            deathMenu.PlayAgain(null, false);
        }
        else
        {
            SoundManager.PlaySound2D(GameSound.Menu_TitleSound);
            NetworkManagerTorrinex.Instance().JoinRandomGame(false, MatchmakingMode.FillRoom);
        }
    }
}
