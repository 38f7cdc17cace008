// Stand-in for Unity's UI: events with listeners, the event system, canvases, graphics (Text, Image) and the controls (Button, Toggle, InputField, Slider, ScrollRect, Dropdown); nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 a);
	public delegate void UnityAction<T0, T1>(T0 a, T1 b);

	[Serializable]
	public class UnityEventBase {
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction a) => calls.Add(a);
		public void RemoveListener(UnityAction a) => calls.Remove(a);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke() { foreach (var c in calls.ToArray()) c(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase {
		List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) => calls.Add(a);
		public void RemoveListener(UnityAction<T0> a) => calls.Remove(a);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke(T0 v) { foreach (var c in calls.ToArray()) c(v); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase {
		List<UnityAction<T0, T1>> calls = new List<UnityAction<T0, T1>>();
		public void AddListener(UnityAction<T0, T1> a) => calls.Add(a);
		public void RemoveListener(UnityAction<T0, T1> a) => calls.Remove(a);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke(T0 a, T1 b) { foreach (var c in calls.ToArray()) c(a, b); }
	}
}

namespace UnityEngine.EventSystems {
	public abstract class UIBehaviour : MonoBehaviour {
		public virtual bool IsActive() => isActiveAndEnabled;
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		protected virtual void Start() { }
		protected virtual void OnDestroy() { }
	}

	public class BaseEventData { public BaseEventData(EventSystem es) { } public GameObject selectedObject; }
	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem es) : base(es) { }
		public Vector2 position, delta;
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }

	public class EventSystem : UIBehaviour {
		public static EventSystem current { get; set; }
		public int pixelDragThreshold = 10;
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject g) => currentSelectedGameObject = g;
		public void SetSelectedGameObject(GameObject g, BaseEventData e) => currentSelectedGameObject = g;
		public bool IsPointerOverGameObject() => false;
		public bool IsPointerOverGameObject(int id) => false;
		protected override void OnEnable() { current = this; }
	}
}

namespace UnityEngine {

	public class Canvas : Behaviour {
		public Camera worldCamera;
		public int sortingOrder;
		public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
	}

	public class CanvasGroup : Behaviour {
		public float alpha = 1;
		public bool interactable = true;
	}

	public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }


	public struct UIVertex {
		public Vector3 position, normal;
		public Color32 color;
	}


}

namespace UnityEngine.UI {
	public class VertexHelper {
		readonly List<UIVertex> verts = new List<UIVertex>();
		public void GetUIVertexStream(List<UIVertex> s) { s.Clear(); s.AddRange(verts); }
		public void AddUIVertexTriangleStream(List<UIVertex> s) => verts.AddRange(s);
		public void Clear() => verts.Clear();
	}

	public interface IMeshModifier { void ModifyMesh(VertexHelper vh); }

	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier {
		protected Graphic graphic => GetComponent<Graphic>();
		public abstract void ModifyMesh(VertexHelper vh);
	}


	public abstract class Graphic : UIBehaviour {
		public Color color = Color.white;
		public Material material;
		public RectTransform rectTransform => (RectTransform)transform;
		public Canvas canvas => GetComponentInParent<Canvas>();
		public virtual Texture mainTexture => null;
	}

	public abstract class MaskableGraphic : Graphic { public bool maskable = true; }

	public class Text : MaskableGraphic {
		string t = "";
		public virtual string text { get { return t; } set { t = value ?? ""; } }
		public int fontSize = 14;
		public float lineSpacing = 1;
		public float preferredWidth => text.Length * fontSize * 0.5f;
		public float preferredHeight => (text.Count(c => c == '\n') + 1) * fontSize * lineSpacing;
	}

	public class Image : MaskableGraphic {
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Type type;
		public float fillAmount = 1;
		public override Texture mainTexture => sprite?.texture;
	}




	public class Selectable : UIBehaviour {
		bool inter = true;
		public bool interactable { get { return inter; } set { inter = value; } }
		public Graphic targetGraphic;
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		// Clickable when interactable, active and no parent CanvasGroup forbids it.
		public virtual bool IsInteractable() => inter && isActiveAndEnabled && GetComponentsInParent<CanvasGroup>().All(g => g.interactable);
		public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
		public virtual void OnPointerDown(PointerEventData e) { }
		public virtual void OnPointerUp(PointerEventData e) { }
	}

	public class Button : Selectable, IPointerClickHandler {
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData e) { if (IsInteractable()) onClick.Invoke(); }
	}

	public class ToggleGroup : UIBehaviour {
		public bool allowSwitchOff;
		internal readonly List<Toggle> toggles = new List<Toggle>();
		internal void Turned(Toggle on) { foreach (var t in toggles.ToArray()) if (t != on && t.isOn) t.isOn = false; }
	}

	public class Toggle : Selectable, IPointerClickHandler {
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;
		ToggleGroup g;
		bool on;
		public ToggleGroup group { get { return g; } set { g?.toggles.Remove(this); g = value; g?.toggles.Add(this); if (on) g?.Turned(this); } }
		public bool isOn { get { return on; } set { Set(value, true); } }
		void Set(bool v, bool notify) {
			if (on == v) return;
			if (!v && g != null && !g.allowSwitchOff && g.toggles.Count(t => t.isOn) <= 1 && g.toggles.Contains(this)) return;
			on = v;
			if (graphic != null) graphic.enabled = v;
			if (v) g?.Turned(this);
			if (notify) onValueChanged.Invoke(v);
		}
		public virtual void OnPointerClick(PointerEventData e) { if (IsInteractable()) isOn = !isOn; }
	}

	public class InputField : Selectable {
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public OnValidateInput onValidateInput;
		public int characterLimit;
		public Text textComponent;
		string t = "";
		public bool isFocused { get; private set; }
		public string text {
			get { return t; }
			set { string v = value ?? ""; if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit); if (v == t) return; t = v; if (textComponent != null) textComponent.text = v; onValueChanged.Invoke(v); }
		}
		// A user typing: each character passes the validator, then the edit ends.
		public void Type(string s) {
			isFocused = true;
			foreach (char ch in s) {
				char c = onValidateInput != null ? onValidateInput(t, t.Length, ch) : ch;
				if (c != '\0' && (characterLimit <= 0 || t.Length < characterLimit)) text = t + c;
			}
			isFocused = false;
			onEndEdit.Invoke(t);
		}
	}

	public class Slider : Selectable {
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue, maxValue = 1;
		public bool wholeNumbers;
		public Direction direction;
		float v;
		public float value {
			get { return v; }
			set { float n = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue); if (n == v) return; v = n; onValueChanged.Invoke(n); }
		}
	}


	public class ScrollRect : UIBehaviour {
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		Vector2 pos = new Vector2(0, 1);
		public Vector2 normalizedPosition { get { return pos; } set { if (pos == value) return; pos = value; onValueChanged.Invoke(pos); } }
		public float horizontalNormalizedPosition { get { return pos.x; } set { normalizedPosition = new Vector2(value, pos.y); } }
		public float verticalNormalizedPosition { get { return pos.y; } set { normalizedPosition = new Vector2(pos.x, value); } }
	}

	public class Dropdown : Selectable {
		[Serializable] public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string t) { text = t; } }
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		public List<OptionData> options = new List<OptionData>();
		public DropdownEvent onValueChanged = new DropdownEvent();
		public Text captionText, itemText;
		int v;
		public int value {
			get { return v; }
			set { int n = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1)); if (n == v) return; v = n; RefreshShownValue(); onValueChanged.Invoke(n); }
		}
		public void RefreshShownValue() { if (captionText != null) captionText.text = v < options.Count ? options[v].text : ""; }
		public void AddOptions(List<string> o) { options.AddRange(o.Select(s => new OptionData(s))); RefreshShownValue(); }
		public void AddOptions(List<OptionData> o) { options.AddRange(o); RefreshShownValue(); }
	}



	public class LayoutElement : UIBehaviour {
		public float minWidth = -1, preferredWidth = -1, preferredHeight = -1;
	}

}

namespace UnityEngine {
}
