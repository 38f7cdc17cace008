/*
 * Holds a serialized Text reference and has an empty OnEnable handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsText : MonoBehaviour
{
    [SerializeField]
    private Text text;

    private void OnEnable()
    {

    }
}
