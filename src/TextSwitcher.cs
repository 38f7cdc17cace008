using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple component for cycling between the provided text options.
/// </summary>
public class TextSwitcher : MonoBehaviour {

	[SerializeField]
	private string[] texts; // Enter an array of the needed texts.

	[SerializeField]
	private float period; // Time between text switches.

	[SerializeField]
	private Text text; // The target Text component.

	private float nextSwitch = 0;

	private int ind;

	private string originalString;

	// Update is called once per frame
	void Update () {

		// Empty array leaves the text untouched.
		if (texts.Length == 0)
		{
			return;
		}

		if (Time.time > nextSwitch)
		{
			// The first text seen is kept as a prefix and each option is appended to it.
			if (originalString == null)
			{
				originalString = text.text;
			}
			// Starts showing index 1 first, since ind begins at 0 and is advanced before use.
			ind = (ind + 1) % texts.Length;
			text.text = originalString + texts[ind];
			nextSwitch = Time.time + period;
		}

	}
}
