using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for back-button targets; priority is public for callers to order handlers.
/// </summary>
public class BackButton : MonoBehaviour {
    public int priority;

    // Can be overridden by child class.
    // By default, this will invoke a button's click if a button exists
    // on the same GameObject.
    public virtual void Press() {
        Button button = GetComponent<Button>();
        // Does nothing when no Button is on the same GameObject.
        if (button != null && button.onClick != null) {
            button.onClick.Invoke();
        }
    }
}
