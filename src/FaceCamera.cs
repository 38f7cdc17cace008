/*
 * Turns the object each frame to face the main camera around the vertical axis only, keeping it
 * upright.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if(Camera.main != null)
        {
            transform.rotation = Quaternion.LookRotation(new Vector3(Camera.main.transform.position.x - transform.position.x, 0, Camera.main.transform.position.z - transform.position.z));
        }
    }
}
