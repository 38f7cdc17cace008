// Stand-in for EasyTouch: raises its touch and swipe events from the fingers the start program puts down, moves and lifts.
using System.Collections.Generic;
using UnityEngine;

public class Gesture {
	public int fingerIndex;
	public Vector2 position;

	public Vector2 NormalizedPosition() {
		return new Vector2(position.x / Screen.width, position.y / Screen.height);
	}
}

public static class EasyTouch {
	public delegate void TouchHandler(Gesture gesture);
	public static event TouchHandler On_TouchStart;
	public static event TouchHandler On_TouchUp;
	public static event TouchHandler On_Swipe;
	public static event TouchHandler On_SwipeEnd;

	// The fingers held down, with whether each has moved since it touched.
	public static readonly Dictionary<int, Gesture> fingers = new Dictionary<int, Gesture>();
	static readonly HashSet<int> swiped = new HashSet<int>();

	// A finger touches at screenPos (pixels), or moves there when it is already down.
	public static void StandInTouch(int finger, Vector2 screenPos) {
		Gesture g;
		if (!fingers.TryGetValue(finger, out g)) {
			g = fingers[finger] = new Gesture { fingerIndex = finger, position = screenPos };
			On_TouchStart?.Invoke(g);
		} else if (g.position != screenPos) {
			g.position = screenPos;
			swiped.Add(finger);
			On_Swipe?.Invoke(g);
		}
	}

	public static void StandInRelease(int finger) {
		Gesture g;
		if (!fingers.TryGetValue(finger, out g)) return;
		fingers.Remove(finger);
		if (swiped.Remove(finger)) On_SwipeEnd?.Invoke(g);
		On_TouchUp?.Invoke(g);
	}

	internal static void Reset() {
		fingers.Clear();
		swiped.Clear();
		On_TouchStart = On_TouchUp = On_Swipe = On_SwipeEnd = null;
	}
}
