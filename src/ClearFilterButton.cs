/*
 * Declares a component whose Start and Update methods are both empty.
 */
using UnityEngine;

public class ClearFilterButton : MonoBehaviour
{
	void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}
}
