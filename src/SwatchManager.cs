/*
 * Recolors head and body colour swatch images by index through a static instance that Awake
 * registers; the setters write straight into the serialized image arrays.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwatchManager : MonoBehaviour
{
    [SerializeField]
    private Image[] headColors;
    [SerializeField]
    private Image[] bodyColors;

    [SerializeField]
    private Image headHighlight;
    [SerializeField]
    private Image bodyHighlight;

    private static SwatchManager swatchManager;

    private void Awake()
    {
        swatchManager = this;
    }

    public static SwatchManager Instance()
    {
        return swatchManager;
    }

    /// <summary>
    /// colNum must be a valid index into headColors, otherwise the array access throws;
    /// SetBodyColor has the same rule for bodyColors.
    /// </summary>
    public void SetHeadColor(int colNum, Color color)
    {
        headColors[colNum].color = color;
    }

    public void SetBodyColor(int colNum, Color color)
    {
        bodyColors[colNum].color = color;
    }
}
