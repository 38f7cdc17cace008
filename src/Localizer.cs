/*
 * Holds an inspector-filled translation table and looks up text by id in the current language. The
 * instance registers itself as a static singleton in Awake, so the static Translate, String and
 * CurrentSystemLanguage need that Awake to have run first.
 */
using UnityEngine;

public class Localizer : MonoBehaviour {
	/// <summary>
	/// The first replacement fills _placeholder_, the second _placeholder2_, the third
	/// _placeholder3_, and so on.
	/// </summary>
	private const string placeholderText = "_placeholder{0}_";

	[System.Serializable]
	public class Entry
	{
		public string id;
		public string English;
		public string French;
		public string German;
		public string Korean;
		public string Portuguese;
		public string Russian;
		public string Spanish;
		public string Chinese;
	}

	[SerializeField]
	SystemLanguage overrideLanguage = SystemLanguage.Unknown;

	[SerializeField]
	Entry[] entries = null;

	void Awake() {
		DontDestroyOnLoad(gameObject);
		_singleton = this;
	}
	
    public static SystemLanguage CurrentSystemLanguage()
    {
		if (_singleton.overrideLanguage != SystemLanguage.Unknown)
			return _singleton.overrideLanguage;
		return Application.systemLanguage;
    }

	/// <summary>
	/// Picks the entry's field for the language; all three Chinese variants share one field, and
	/// unlisted languages use English.
	/// </summary>
	public static string Translate(Entry e, SystemLanguage language = SystemLanguage.Unknown)
    {
		if (language == SystemLanguage.Unknown)
			language = CurrentSystemLanguage();

		string translation = string.Empty;

		switch (language)
		{
			case SystemLanguage.English:
				translation = e.English;
				break;
			case SystemLanguage.French:
				translation = e.French;
				break;
			case SystemLanguage.German:
				translation = e.German;
				break;
			case SystemLanguage.Korean:
				translation = e.Korean;
				break;
			case SystemLanguage.Portuguese:
				translation = e.Portuguese;
				break;
			case SystemLanguage.Russian:
				translation = e.Russian;
				break;
			case SystemLanguage.Spanish:
				translation = e.Spanish;
				break;
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
				translation = e.Chinese;
				break;
			default:
				translation = e.English;
				break;
		}

		if (string.IsNullOrEmpty(translation))
			translation = e.English; // the english translation is mandatory, all other languages just use it as a fallback. 

		return translation;
    }

	/// <summary>
	/// Scans every entry without stopping, so with duplicate ids the last one wins, and an
	/// unmatched id returns an empty string. Unlike Translate, an empty field here is not replaced
	/// by English.
	/// </summary>
	public static string String(string id, bool allcaps = false, params string[] replacements)
	{
		SystemLanguage language = Localizer.CurrentSystemLanguage();
		
		string translation = string.Empty; 

		foreach (Entry e in _singleton.entries)
		{
			if (string.Equals(id, e.id))
			{
				switch (language)
				{
					case SystemLanguage.English:
						translation = e.English;
						break;
					case SystemLanguage.French:
						translation = e.French;
						break;
					case SystemLanguage.German:
						translation = e.German;
						break;
					case SystemLanguage.Korean:
						translation = e.Korean;
						break;
					case SystemLanguage.Portuguese:
						translation = e.Portuguese;
						break;
					case SystemLanguage.Russian:
						translation = e.Russian;
						break;
					case SystemLanguage.Spanish:
						translation = e.Spanish;
						break;
					case SystemLanguage.Chinese:
					case SystemLanguage.ChineseSimplified:
					case SystemLanguage.ChineseTraditional:
						translation = e.Chinese;
						break;
					default:
						translation = e.English;
						break;
				}
			}
		}

		if (replacements.Length > 0)
		{
			for(int i = 0; i < replacements.Length; i++)
            {
				// Example: String(id, false, Ana, 3) replaces _placeholder_ with Ana and
				// _placeholder2_ with 3.
				translation = translation.Replace(string.Format(placeholderText, ((i == 0) ? string.Empty : (i+1).ToString())), replacements[i]);
            }
		}

		if (allcaps)
			return translation.ToUpper();
		return translation; 
	}

	static Localizer _singleton = null;

}
