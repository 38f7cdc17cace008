using UnityEngine;

public class dotPulse : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Scale swings between 0 and 1.5 at 8 radians per second, about every 0.79 s.
        transform.localScale = Mathf.InverseLerp(-1, 1, Mathf.Sin(Time.time * 8)) * Vector3.one * 1.5f;
    }
}
