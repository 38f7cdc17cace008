/*
 * Each typed line becomes an action on the running scene, and the method returns the reply text,
 * which is empty on success. Show, Click and Type all walk the same list of active objects from
 * Active. Click and Type find their target by the path text that Show prints, matching either the
 * whole path or its trailing segments. Every action that changes state then calls Engine.Step, so
 * that frame's effects are processed before the next command is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Start {
	// The typed commands: a player's hands on the screen (see README).
	public static class Commands {
		public static string Run(string line) {
			// The line is split into at most three words, so the text for type keeps its spaces:
			// "type Chat/Input hello world" gives the text "hello world".
			string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) return "";
			switch (w[0]) {
				case "show": return Show();
				case "click": return Click(Arg(w, 1, line));
				case "type": return Type(Arg(w, 1, line), w.Length > 2 ? w[2] : "");
				case "touch": {
					// touch needs four words, so it splits the line again with no limit.
					string[] p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
					// Coordinates are fractions of the screen: "touch 0 0.5 0.25" on an 800x600
					// screen touches pixel (400, 150).
					EasyTouch.StandInTouch(int.Parse(p[1]), new Vector2(F(p[2]) * Screen.width, F(p[3]) * Screen.height));
					Engine.Step();
					return "";
				}
				case "release":
					EasyTouch.StandInRelease(int.Parse(Arg(w, 1, line)));
					Engine.Step();
					return "";
				case "key":
					// A press: down in one frame, up in the next (GameController's Escape reads GetKeyUp).
					Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), Arg(w, 1, line), true));
					Engine.Step();
					Engine.Step();
					return "";
				case "wait":
					Engine.Run(F(Arg(w, 1, line)));
					return "";
				case "quit":
					Engine.Quit();
					return "";
				default:
					return "unknown command: " + w[0];
			}
		}

		static string Arg(string[] w, int i, string line) {
			if (w.Length <= i) throw new ArgumentException("missing argument: " + line);
			return w[i];
		}

		/// <summary>
		/// Invariant culture makes "0.5" parse the same whatever the machine's locale.
		/// </summary>
		static float F(string s) {
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		// An object's path; among active siblings of the same name the second is NAME[2], the third NAME[3] ...
		public static string Path(Transform t) {
			string name = t.name;
			if (t.parent != null) {
				int same = 0;
				// Only earlier siblings that have the same name and are active are counted. If the
				// siblings are A, then A inactive, then this A, the count is 1 and the name
				// becomes A[2].
				for (int i = 0; t.parent.GetChild(i) != t; ++i) {
					if (t.parent.GetChild(i).name == t.name && t.parent.GetChild(i).gameObject.activeSelf) ++same;
				}
				if (same > 0) name += "[" + (same + 1) + "]";
			}
			// Parent paths are prefixed recursively, giving for example Canvas/Menu/Play.
			return t.parent == null ? name : Path(t.parent) + "/" + name;
		}

		static IEnumerable<Transform> Active() {
			// Roots are copied to a list before walking. Walk descends only into children whose
			// activeSelf is true, so an inactive object and its whole subtree are skipped.
			foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(r => r.parent == null).ToList()) {
				foreach (Transform t in Walk(root)) yield return t;
			}
		}

		static IEnumerable<Transform> Walk(Transform t) {
			yield return t;
			for (int i = 0; i < t.childCount; ++i) {
				Transform c = t.GetChild(i);
				if (c.gameObject.activeSelf) {
					foreach (Transform d in Walk(c)) yield return d;
				}
			}
		}

		static string Label(Component c) {
			Text t = c.GetComponentInChildren<Text>();
			return t == null ? "" : t.text;
		}

		static bool Inside<T>(Transform t) where T : Component {
			for (Transform p = t.parent; p != null; p = p.parent) {
				if (p.GetComponent<T>() != null) return true;
			}
			return false;
		}

		public static string Show() {
			StringBuilder sb = new StringBuilder();
			foreach (Transform t in Active()) {
				Button b = t.GetComponent<Button>();
				Toggle g = t.GetComponent<Toggle>();
				InputField f = t.GetComponent<InputField>();
				Text x = t.GetComponent<Text>();
				// Only the first matching kind prints for each object: a button, then a toggle,
				// then an input field. Plain text is listed only when it is non-empty and does not
				// sit inside one of those controls, whose labels already appear in quotes.
				if (b != null) sb.AppendLine("[button" + (b.interactable ? "" : ", locked") + "] " + Path(t) + " \"" + Label(b) + "\"");
				else if (g != null) sb.AppendLine("[toggle " + (g.isOn ? "on" : "off") + "] " + Path(t) + " \"" + Label(g) + "\"");
				else if (f != null) sb.AppendLine("[input] " + Path(t) + " \"" + f.text + "\"");
				else if (x != null && !Inside<Button>(t) && !Inside<Toggle>(t) && !Inside<InputField>(t) && !string.IsNullOrEmpty(x.text)) sb.AppendLine(Path(t) + ": " + x.text);
			}
			return sb.ToString();
		}

		static bool Matches(Transform t, string name) {
			string p = Path(t);
			// A partial name matches only at a slash, so "Play" matches Canvas/Menu/Play but not
			// Canvas/Menu/AutoPlay; the first match in walk order wins.
			return p == name || p.EndsWith("/" + name);
		}

		static string Click(string name) {
			foreach (Transform t in Active()) {
				if (!Matches(t, name)) continue;
				Button b = t.GetComponent<Button>();
				Toggle g = t.GetComponent<Toggle>();
				// An active button drawn over it (its child, such as a lock) takes the click.
				Button cover = b == null ? null : b.GetComponentsInChildren<Button>().FirstOrDefault(c => c != b);
				if (cover != null) {
					cover.onClick.Invoke();
					Engine.Step();
					return "covered by " + Path(cover.transform);
				}
				if (b != null) {
					if (!b.interactable) return "locked: " + Path(t);
					b.onClick.Invoke();
				} else if (g != null) {
					if (!g.interactable) return "locked: " + Path(t);
					g.isOn = !g.isOn;
				} else continue;
				Engine.Step();
				return "";
			}
			return "no active button or toggle named " + name;
		}

		static string Type(string name, string text) {
			foreach (Transform t in Active()) {
				InputField f = t.GetComponent<InputField>();
				if (f == null || !Matches(t, name)) continue;
				// As a player's typing: each character through the field's validation and its limit, then the field's text.
				f.text = "";
				foreach (char c in text) {
					char v = f.onValidateInput == null ? c : f.onValidateInput(f.text, f.text.Length, c);
					// A validator that returns '\0' rejects the character, so a rejected character
					// is left out of the text.
					if (v != '\0') f.text += v;
				}
				// onEndEdit fires once with the finished text, as when the player leaves the
				// field.
				f.onEndEdit.Invoke(f.text);
				Engine.Step();
				return "";
			}
			return "no active input field named " + name;
		}
	}
}
