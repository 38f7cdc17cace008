/*
 * Draws an orange gizmo sphere five units above this node when selected.
 */
using UnityEngine;

public class WanderNode : MonoBehaviour
{
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.Lerp(Color.red,Color.yellow,0.5f);
        Gizmos.DrawSphere(transform.position + (transform.up * 5f), 2f);
    }
}
