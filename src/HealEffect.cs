/*
 * Bobs the object up and down each frame on its local y axis, leaving x and z unchanged.
 */
using UnityEngine;
using UnityEngine.UI;


public class HealEffect : MonoBehaviour
{
    [SerializeField] private float speed;

    // Update - for "floaty" liking
    private void Update()
    {
        // Halving the sine keeps local y between -0.5 and 0.5; speed only changes how fast it
        // oscillates.
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, Mathf.Sin(Time.time * this.speed) / 2f, this.transform.localPosition.z);
    }
}
