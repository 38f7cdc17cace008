/*
 * Spins its object around the up axis at a steady, frame-rate independent rate, in local or world
 * space.
 */
using UnityEngine;

public class KeepRotating : MonoBehaviour 
{
    // Speed in degrees per sec
    public float degreesPerSecond = 15.0f;
    [SerializeField] private bool locally;
    
    void Update () 
    {
        transform.Rotate(Vector3.up, degreesPerSecond * Time.deltaTime, locally?Space.Self:Space.World);
    }
}
