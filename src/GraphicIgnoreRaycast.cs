/*
 * Rejecting every raycast location makes this object's UI graphics ignore pointer hits.
 */
using UnityEngine;

public class GraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter 
{

    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return false;
    }
}
