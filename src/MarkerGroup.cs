/*
 * Fades a CanvasGroup in: nothing changes for one second after Start, then alpha eases toward 1
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarkerGroup : MonoBehaviour
{
    CanvasGroup canvasGroup;
    float startTime;

    // Use this for initialization
    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        startTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time < startTime + 1.0f)
            return;

        if (canvasGroup.alpha != 1.0f)
        {
            // Each frame closes a deltaTime*6 share of the gap, about 10% at 60 fps, so the fade
            // is quick at first and then slows.
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 1.0f, Time.deltaTime * 6.0f);
        }
    }
}
