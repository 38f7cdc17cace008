/*
 * Forwards a level-text refresh to the UI manager's ChangeLevelText.
 */
using UnityEngine;
using UnityEngine.Analytics;
public class XpBar : MonoBehaviour {

    public void ChangeLevelText()
    {
        UIManager.Instance().ChangeLevelText();
    }
}
