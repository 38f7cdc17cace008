/*
 * Draws a laser along the object's negative up axis, out to 20 units or to the first hit on the
 * cast layers. Each frame it hides the line while that direction tilts more than 15 degrees from
 * horizontal and shows it again within 15. Hide suspends this check until Show.
 */
using UnityEngine;

public class LaserPointer : MonoBehaviour 
{
    [SerializeField]
    private LineRenderer lineRenderer;

    [SerializeField]
    private LayerMask castMask;

    [SerializeField]
    private Transform lengthMeasure;

    private bool isHidden;

    private float hideAngle;

    private RaycastHit laserHit;

    void Update()
    {
        if (isHidden)
        {
            return;
        }

        // The angle between the beam and its horizontal projection: 0 when level, 90 when pointing
        // straight down or up.
        hideAngle = Vector3.Angle(new Vector3(-lineRenderer.transform.up.x, 0.0f, -lineRenderer.transform.up.z), -lineRenderer.transform.up);

        if (hideAngle > 15.0f && lineRenderer.enabled)
        {
            lineRenderer.enabled = false;
        }
        else if (hideAngle <= 15.0f && !lineRenderer.enabled)
        {
            lineRenderer.enabled = true;
        }
        

        if(lineRenderer.enabled)
        {
            // The cast starts 0.5 units back along up from the line's origin and reaches at most
            // 20 units.
            if (Physics.Raycast(lineRenderer.transform.position + lineRenderer.transform.up * 0.5f,
                -lineRenderer.transform.up, out laserHit, 20.0f, castMask))
            {
                lineRenderer.SetPositions(new Vector3[]
                {
                    lineRenderer.transform.position,
                    lineRenderer.transform.position - lineRenderer.transform.up * laserHit.distance
                });
            }
            else
            {
                lineRenderer.SetPositions(new Vector3[]
                {
                    lineRenderer.transform.position,
                    lineRenderer.transform.position - lineRenderer.transform.up * 20.0f,
                });
            }
        } 
    }

    public void Hide()
    {
        isHidden = true;
        lineRenderer.enabled = false;
    }
    public void Show()
    {
        isHidden = false;
        lineRenderer.enabled = true;
    }
}
