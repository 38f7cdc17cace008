/*
 * Keeps a mode-selection canvas that survives scene loads and is reachable through a static
 * instance; the latest Awake replaces that instance. Choosing a mode stores it and hides the
 * canvas. It then opens difficulty selection when offline, or starts random matchmaking when
 * online.
 */
using UnityEngine;

public class GameModeSelect : MonoBehaviour
{
    [SerializeField]
    GameObject canvas;

    static GameModeSelect _instance;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _instance = this;
    }

    public static GameModeSelect Instance()
    {
        return _instance;
    }

    public void Show()
    {
        SoundManager.PlayMenuSoundStatic(true);
        canvas.SetActive(true);
    }
    public void Hide()
    {
        canvas.SetActive(false);
    }

    public void SelectGameMode(int gameMode)
    {
        // The int comes from the UI and is cast directly to GameType.
        GameController.SelectedGameType = (GameType)gameMode;
        Hide();

        // LET'S GO!
        if (NetworkManagerTorrinex.IsInOfflineMode())
        {
            DifficultySelect.Instance().Show(false);
        }
        else
        {
            SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1f);
            NetworkManagerTorrinex.Instance().JoinRandomGame(false, MatchmakingMode.FillRoom, null);
        }
    }
}
