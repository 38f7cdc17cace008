/*
 * Keeps a static copy of a UI Slider's value, read at Awake and updated whenever the value
 * changes.
 */
using UnityEngine;

public class MotionSmoothing : MonoBehaviour {
    public static float value;
	// Use this for initialization
    void Awake()
    {
        value = GetComponent<UnityEngine.UI.Slider>().value;
    }
    public void OnValueChange(float val)
    {
        value = val;
    }

}
