/*
 * Swaps an obstacle's look by activating each theme object whose type matches the requested theme
 * and deactivating all the others.
 */
using UnityEngine;

public class ThemeObstacle : MonoBehaviour
{

    [System.Serializable]
    public class ThemeObject
    {
        public GameObject gameObject;
        public ThemeType themeType;
    }

    [SerializeField]
    private ThemeObject[] themeObjects;

    public void SwitchTheme(ThemeType tt)
    {
        foreach (ThemeObject t in themeObjects)
        {
            if (t.themeType == tt)
            {
                t.gameObject.SetActive(true);
            }
            else
            {
                t.gameObject.SetActive(false);
            }
        }
    }

    public enum ThemeType
    {
        DESERT,
        JUNGLE,
        AIRPORT,
        /// <summary>
        /// COUNT comes after the real themes, so its value equals the number of themes listed
        /// before it.
        /// </summary>
        COUNT
    }
}
