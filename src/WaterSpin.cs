using UnityEngine;

public class WaterSpin : MonoBehaviour
{

    [SerializeField]
    protected float speed = 50.0f;

    // Update is called once per frame
    void Update ()
    {
        // Degrees per second about the local up axis, independent of frame rate.
        transform.Rotate(Vector3.up * (speed * Time.deltaTime));
		
	}
}
