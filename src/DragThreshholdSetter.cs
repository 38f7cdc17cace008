using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Setting this on its GameObject will change the DPI sensitivity on device touches. Too high a dpi will cause a touch on poor touch screens to not be recognized as draggable.
/// </summary>
public class DragThreshholdSetter : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		EventSystem system = GetComponent<EventSystem>();

		// The threshold scales as 5 px per 318 dpi, with 5 px as the minimum. At 636 dpi it is 10
		// px.
		system.pixelDragThreshold = Mathf.FloorToInt(5f / 318f * Screen.dpi);
		if (system.pixelDragThreshold < 5)
			system.pixelDragThreshold = 5;
	}
}
