/*
 * Removes its own GameObject as soon as the component wakes.
 */
using UnityEngine;

public class Destroy : MonoBehaviour
{
    void Awake()
    {
        Destroy(gameObject);
    }
    
}
