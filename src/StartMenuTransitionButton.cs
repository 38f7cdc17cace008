/*
 * Button hooks: one asks the menus manager to leave the start menu, the other plays the menu
 * switch sound at full volume.
 */
using UnityEngine;

public class StartMenuTransitionButton : MonoBehaviour
{
    public void DoTransition()
    {
        MenusManager.Instance().TransitionFromStartMenu();
    }

    public void SwitchSound()
    {
        SoundManager.PlaySound2D(GameSound.Menu_Switch, 1.0f);
    }
}
