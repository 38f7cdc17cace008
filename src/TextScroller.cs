/*
 * _init snaps the content back to its start x, waits for the end of the frame, then compares the
 * span between the edge markers with the span between the limit markers. If the content fits,
 * Update does nothing. Otherwise Update slides the RectTransform at a fixed speed and turns it
 * around with a three-second pause whenever an edge reaches its limit.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A simple component to scroll a value to show the overflowing text.
/// It automatically checks if its text fits or not and scrolls accordingly.
/// </summary>
public class TextScroller : MonoBehaviour
{

    private const float scrollSpeed = 40f;

    [SerializeField]
    private RectTransform rectTransform;

    [SerializeField]
    private RectTransform leftEdge;
    [SerializeField]
    private RectTransform rightEdge;

    [SerializeField]
    private RectTransform leftLimit;
    [SerializeField]
    private RectTransform rightLimit;

    /// <summary>
    /// Captured once in Start; every Init snaps back to it before measuring.
    /// </summary>
    private float startX;

    /// <summary>
    /// Seconds of pause left; Update counts it down before moving again.
    /// </summary>
    private float pause;

    /// <summary>
    /// -1 moves left and 1 moves right, so scrolling starts leftward.
    /// </summary>
    private float direction = -1;

    private bool inner;

    private void Start()
    {
        startX = rectTransform.localPosition.x;
        Init();
    }

    /// <summary>
    /// Can be called again to re-measure after the text changes. startX is set in Start, so a call
    /// before Start snaps the content to x 0.
    /// </summary>
    public void Init()
    {
        StartCoroutine(_init());
    }

    private IEnumerator _init()
    {
        rectTransform.localPosition = new Vector3(startX, rectTransform.localPosition.y, rectTransform.localPosition.z);
        yield return new WaitForEndOfFrame();
        // Content fits when its edge span is no wider than the limit span; 80 units of text inside
        // a 100-unit window gives inner true and no scrolling.
        if (rightEdge.position.x - leftEdge.position.x <= rightLimit.position.x - leftLimit.position.x)
        {
            inner = true;
        }
        else
        {
            inner = false;
        }
    }

    // Update is called once per frame
    private void Update()
    {

        if (inner)
        {
            return;
        }

        if (pause > 0)
        {
            // MoveTowards by deltaTime counts the pause down in seconds and stops at zero without
            // going below it.
            pause = Mathf.MoveTowards(pause, 0, Time.deltaTime);
            return;
        }

        // Moves 40 units per second in local space, so a 0.02-second frame shifts the content 0.8
        // units.
        rectTransform.localPosition += Vector3.right * scrollSpeed * direction * Time.deltaTime;

        if (inner)
        {
            if (direction < 0)
            {
                if (leftEdge.position.x < leftLimit.position.x) 
                {
                    direction = 1;
                    pause = 3;
                }
            }
            else
            {
                if (rightEdge.position.x > rightLimit.position.x)
                {
                    direction = -1;
                    pause = 3;
                }
            }
        }
        else
        {
            // Overflowing content moves left until its right edge comes inside the right limit,
            // then right until its left edge passes the left limit, pausing three seconds at each
            // turn.
            if (direction < 0)
            {
                if (rightEdge.position.x < rightLimit.position.x)
                {
                    direction = 1;
                    pause = 3;
                }
            }
            else
            {
                if (leftEdge.position.x > leftLimit.position.x)
                {
                    direction = -1;
                    pause = 3;
                }
            }
        }
    }
}
