/*
 * Forwards one call to the match-over menu's results display and sound.
 */
using UnityEngine;

public class DoResultsShim : MonoBehaviour
{
    [SerializeField]
    private MenuMatchOverMP menu;
    
    public void DoResults()
    {
        menu.DoResultsMenu();
        menu.ResultsSound();
    }
}
