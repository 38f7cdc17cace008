/*
 * Turns off the colliders on this object and its children at start.
 */
using UnityEngine;

public class RoofSelect : MonoBehaviour
{
    void Start()
    {
        foreach (Collider c in GetComponentsInChildren<Collider>()) {
            c.enabled = false;
        }
    }
}
