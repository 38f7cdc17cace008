// Stand-in for Crosstales BadWord: masks the words of a small list with stars, by source name.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Crosstales.BadWord {
	public static class MultiManager {
		/// <summary>
		/// Only these two short lists are masked in this stub; the real filter has far larger word
		/// lists.
		/// </summary>
		static readonly Dictionary<string, string[]> badWords = new Dictionary<string, string[]> {
			{ "english", new[] { "fuck", "shit", "bitch", "cunt", "asshole", "bastard", "dick", "whore", "slut", "fag" } },
			{ "_global", new[] { "nazi", "porn", "puta", "merde", "scheisse" } },
		};

		public static string ReplaceAll(string text, ManagerMask mask, params string[] sources) {
			if ((mask & (ManagerMask.All | ManagerMask.BadWord)) == 0 || string.IsNullOrEmpty(text)) return text;
			foreach (var source in sources) {
				string[] words;
				if (!badWords.TryGetValue(source, out words)) continue;
				var pattern = @"\b(" + string.Join("|", words) + @")\w*";
				text = Regex.Replace(text, pattern, m => new string('*', m.Length), RegexOptions.IgnoreCase);
			}
			return text;
		}
	}
}
