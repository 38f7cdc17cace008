using UnityEngine;

/// <summary>
/// UI arrow that sits at the canvas edge pointing toward a player who is off screen, and stays
/// centred otherwise.
/// </summary>
public class EdgeMarker : MonoBehaviour
{
    private NetworkedPlayer player = null;
    private RectTransform canvasRect;
    private FollowPlayer followPlayer;

    Vector3 viewportPt = Vector3.zero;
    /// <summary>
    /// It is reset every frame, so the marker leaves the edge as soon as the player comes back into
    /// view.
    /// </summary>
    bool outside = false;    // Very important: it is false by default and set to true only when marker hits the canvas edge.

    private Vector3 diff;

    // Start is called before the first frame update
    void Start()
    {
        canvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        followPlayer = FollowPlayer.Instance();
    }

    public void SetUp(NetworkedPlayer player, Color color)
    {
        this.player = player;
        GetComponent<UnityEngine.UI.Image>().color = color;
    }

    // Update is called once per frame
    void Update()
    {
        outside = false;

        if (NetworkedPlayer.observerPlayer == null || player == null || player.isDead)
        {
            // With no observer, no target or a dead target, the marker is parked at the canvas
            // centre.
            transform.localPosition = Vector3.zero;
        }
        else
        {
            diff = player.transform.position -
                    followPlayer.transform.position;

            //Restrict diff length
            
            if(diff.magnitude > EdgeMarkerController.TRACE_RANGE)
            {
                // Far targets are pulled in to TRACE_RANGE along the same direction, which keeps
                // the viewport point finite and the direction unchanged.
                viewportPt = Camera.main.WorldToViewportPoint(followPlayer.transform.position + diff.normalized * EdgeMarkerController.TRACE_RANGE);
            }
            else
            {
                viewportPt = Camera.main.WorldToViewportPoint(player.transform.position);
            }
            
            // The axes are clamped separately, so a point past a corner lands in that corner.
            if (viewportPt.x < 0.0f || viewportPt.x > 1.0f)
            {
                // On left or right edge.
                viewportPt.x = Mathf.Clamp01(viewportPt.x);
                outside = true;
            }
            // No else

            if (viewportPt.y < 0.0f || viewportPt.y > 1.0f)
            {
                // On top or bottom edge.
                viewportPt.y = Mathf.Clamp01(viewportPt.y);
                outside = true;
            }

            if (outside)
            {// One of the following has happened
             // x is less than 0
             // x is greater than 1
             // y is less than 0
             // y is greater than 1

                // Position the marker on the edge of the canvas:
                transform.localPosition = new Vector3
                (
                    Mathf.Lerp(canvasRect.rect.xMin, canvasRect.rect.xMax, viewportPt.x),
                    Mathf.Lerp(canvasRect.rect.yMin, canvasRect.rect.yMax, viewportPt.y),
                    0f
                );
            }
            else
            {
                transform.localPosition = new Vector3(0f, 0f, 0f);
            }
        }
    }
}
