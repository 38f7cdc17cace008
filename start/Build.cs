/*
 * Scene builders use these helpers to assemble scenes in code. Obj makes a GameObject, and Set
 * writes a serialized field by reflection, the way a saved scene would fill it. Label, Button,
 * Toggle and Input each build a uGUI widget on a new child object and wire an optional listener.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start {
	// Small helpers for the scene builders: objects, fields set as the scene would, and UI widgets.
	public static class Build {
		public static GameObject Obj(string name, Transform parent, bool active = true) {
			GameObject go = new GameObject(name);
			// Activity is set before parenting, so an object built inactive stays inactive;
			// callers add its components first and switch it on afterwards.
			go.SetActive(active);
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		public static void Set(object target, string field, object value) {
			// The walk climbs from the runtime type through its base types because DeclaredOnly
			// hides inherited fields, so a private field declared in a base class is still found.
			// A static field is written with a null target, and an unknown name throws
			// MissingFieldException.
			for (Type t = target.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(f.IsStatic ? null : target, value); return; }
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		public static Text Label(Transform parent, string name, string text) {
			Text t = Obj(name, parent).AddComponent<Text>();
			t.text = text;
			return t;
		}

		public static Button Button(Transform parent, string name, string label, UnityAction onClick) {
			GameObject go = Obj(name, parent);
			go.AddComponent<Image>();
			Button b = go.AddComponent<Button>();
			if (label != null) Label(go.transform, "Text", label);
			if (onClick != null) b.onClick.AddListener(onClick);
			return b;
		}

		public static Toggle Toggle(Transform parent, string name, string label, UnityAction<bool> onChange) {
			GameObject go = Obj(name, parent);
			Toggle t = go.AddComponent<Toggle>();
			if (label != null) Label(go.transform, "Label", label);
			if (onChange != null) t.onValueChanged.AddListener(onChange);
			return t;
		}

		public static InputField Input(Transform parent, string name, UnityAction<string> onEnd) {
			GameObject go = Obj(name, parent);
			InputField f = go.AddComponent<InputField>();
			// The input field needs a Text to draw into, so an empty label child is made for it
			// and assigned.
			f.textComponent = Label(go.transform, "Text", "");
			if (onEnd != null) f.onEndEdit.AddListener(onEnd);
			return f;
		}
	}
}
