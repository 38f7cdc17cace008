/*
 * Closes a tutorial screen once both on-screen buttons are held together for about three seconds,
 * beeping at each whole-second tick and showing the count. A static flag makes later instances
 * close themselves in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialScreen : MonoBehaviour
{
    [SerializeField]
    private TutorialButton leftButton;

    [SerializeField]
    private TutorialButton rightButton;

    [SerializeField]
    private Text countdownText;

    public static bool hasDoneTutorial = false;


    private float timeToHold = 4;

    // Use this for initialization
    void Start()
    {
        // Closes itself on start once the tutorial is done, so the hold countdown runs only the first time.
        if (hasDoneTutorial)
        {
            DidTutorial();
        }
    }

    void DidTutorial()
    {
        hasDoneTutorial = true;
        gameObject.SetActive(false);
        UIManager.Instance().ShowGameplayUI();
    }
    // Update is called once per frame
    void Update()
    {
        bool pressed = leftButton.isPressed && rightButton.isPressed;

        if (pressed)
        {
            // Comparing the integer parts before and after the decrement beeps once per whole
            // second. Starting from 4, the display reads 3, 2, 1, and the screen closes when the
            // remainder reaches 1.
            int before = (int)timeToHold;
            timeToHold -= Time.deltaTime;
            int after = (int)timeToHold;

            if (timeToHold <= 1)
            {
                SoundManager.PlaySound2D(GameSound.Tutorial_LongBeep);
                DidTutorial();
            }
            else
            {
                if (after != before)
                {
                    SoundManager.PlaySound2D(GameSound.Tutorial_ShortBeep);
                }
                countdownText.text = ((int)timeToHold).ToString();
            }
        }
        else
        {
            // Releasing either button restarts the full countdown.
            timeToHold = 4;
            countdownText.text = string.Empty;
        }
    }
}
