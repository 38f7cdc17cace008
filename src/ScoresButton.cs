/*
 * Toggles the scores list, sets the input manager to the opposite state, and plays a forward or
 * back menu sound.
 */
using UnityEngine;

public class ScoresButton : MonoBehaviour
{
    [SerializeField] GameObject scoresList = null;
    [SerializeField] GameObject inputManager = null;

    public void OnPressed()
    {
        scoresList.SetActive(!scoresList.activeSelf);
        // Reads the list state after it has been toggled.
        inputManager.SetActive(!scoresList.activeSelf);

        if (scoresList.activeSelf)
            SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
        else
            SoundManager.PlaySound2D(GameSound.Menu_Back, 1f);
    }
}
