/*
 * Log window that appends timestamped copies of a prototype Text under a scroll view and can
 * toggle or clear them; Awake removes its own GameObject at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DebugWindow : MonoBehaviour
{
    [SerializeField]
    GameObject[] objects;
    [SerializeField]
    ScrollRect scrollRect;
    [SerializeField]
    Transform content;

    [SerializeField]
    private GameObject window;
    [SerializeField]
    Text prototypeMessage;
    private static DebugWindow _instance;

    void Awake()
    {
        // destroy all instances
        DestroyImmediate(gameObject);
    }

    IEnumerator Test()
    {
        while(true)
        {
            yield return new WaitForSeconds(0.2f);
            printMessage("Test...", Color.white);
        }
    }

    public static void PrintMessage(string message, Color color)
    {
    }

    private void printMessage(string message, Color color)
    {
        // Prefixes the message with the current game time as formatted by Util.TimeToString.
        message = string.Format("{0}: {1}", Util.TimeToString(Time.time, true), message);
        Text text = Instantiate(prototypeMessage);
        text.color = color;
        text.text = message;
        text.transform.SetParent(content);
        text.gameObject.SetActive(true);
        // Zero scrolls the view to the bottom, keeping the newest line in sight.
        scrollRect.verticalNormalizedPosition = 0;
    }

    public void Toggle()
    {
        window.SetActive(!window.activeSelf);
    }

    public void Clear()
    {
        foreach(Transform t in content)
        {
            // Inactive children, such as a hidden prototype kept under content, survive the clear.
            if(t != content && t.gameObject.activeInHierarchy == true)
            {
                Destroy(t.gameObject);
            }
        }
    }
    
}
