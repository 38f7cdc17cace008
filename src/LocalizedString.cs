/*
 * On start, fills the sibling UI Text with the localized string for the configured id, keeping the
 * existing text when the lookup is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedString : MonoBehaviour
{
	[SerializeField]
	string id = null;
	[SerializeField]
	bool allCaps = true;

	// Use this for initialization
	void Start()
	{
		Text text = GetComponent<Text>();
		if (text != null)
		{
			string str = Localizer.String(id, allCaps);
			if (!string.IsNullOrEmpty(str)) {
				text.text = str;
			}
		}
	}
}
