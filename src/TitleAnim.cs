/*
 * Exposes public hooks that forward to the start menu, the sound manager and the rate prompt.
 * Start hides the alert and update windows by zeroing their CanvasGroup alpha, and AlertWindowOn
 * shows both again.
 */
using UnityEngine;

public class TitleAnim : MonoBehaviour
{
	[SerializeField]
	private MenuStart startMenu;
    
	[SerializeField]
	private GameObject ratePrompt;
    
    [SerializeField]
	private CanvasGroup alertWindow;

    [SerializeField]
	private CanvasGroup updateWindow;

	// Use this for initialization
	void Start ()
    {
        alertWindow.alpha = 0f;
        updateWindow.alpha = 0f;
    }
	
    public void DoStartStuff()
    {
        startMenu.DoStartStuff();
    }

    public void ShotgunBang()
    {
        SoundManager.PlaySound2D(GameSound.Menu_TitleShotgunBang);
    }

    public void PlayMusic()
    {
        SoundManager.PlayMenuMusic();
    }

    public void RateUsPrompt()
    {
        ratePrompt.SetActive (true);
    }
    
    public void AlertWindowOn()
    {
        // The two windows are always shown together, just as Start hides them together.
        alertWindow.alpha = 1f;
        updateWindow.alpha = 1f;
    }
}
