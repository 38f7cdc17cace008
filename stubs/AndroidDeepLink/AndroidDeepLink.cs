// Stand-in for AndroidDeepLink: the link the program was started with (env var GAME_DEEP_LINK or set by the start program), "null" when none.
using System;

public class AndroidDeepLink {
	public static string url = Environment.GetEnvironmentVariable("GAME_DEEP_LINK");

	public static string GetURL() {
		return string.IsNullOrEmpty(url) ? "null" : url;
	}

	public static string GetValueInString(string key) {
		var query = GetURL();
		query = query.Substring(query.IndexOf('?') + 1);
		foreach (var pair in query.Split('&')) {
			var kv = pair.Split(new[] { '=' }, 2);
			if (kv.Length == 2 && kv[0] == key) return Uri.UnescapeDataString(kv[1].Replace('+', ' '));
		}
		return "null";
	}
}
