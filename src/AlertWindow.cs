/*
 * Exposes a scene alert window through a static reference set in Awake, so callers can fill its
 * title and message and show it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertWindow : MonoBehaviour {
    [SerializeField]
    private GameObject window;
    [SerializeField]
    private Text text;
    [SerializeField]
    private Text titleText;
    public static AlertWindow alertWindow;
    void Awake() {
        // The most recent Awake overwrites this reference, and Instance returns null until one has
        // run.
        alertWindow = this;
    }
    public static AlertWindow Instance() {
        return alertWindow;
    }
    public void Open(string msg, string titleMsg) {
        titleText.text = titleMsg;
        text.text = msg;
        window.SetActive(true);
    }
}
