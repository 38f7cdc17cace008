/*
 * Draws a unit circle in the XY plane with 37 points, stepping 10 degrees about Z from
 * Vector3.left; point 36 lands at 360 degrees, repeating the first point to close it.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineRendererTest : MonoBehaviour 
{
    [SerializeField]
    private LineRenderer lineRenderer;
    
	void Start () {
	    List<Vector3> list = new List<Vector3>();
	    
        for(int i = 0; i <= 360/10; i++)
	    {
	        list.Add(Quaternion.Euler(0, 0, i / (360.0f / 10) * 360) * Vector3.left);
	    }
        
	    lineRenderer.positionCount = 37;
	    lineRenderer.SetPositions(list.ToArray());
	}
	

	void Update () {
		
	}
}
