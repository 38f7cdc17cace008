using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    [SerializeField]
    private Transform cameraTransform;

    [SerializeField]
    private float maxLocalTranslation;

    [SerializeField]
    private float maxLocalRotation;

    // Used to smooth out the transition coming out of the shake effect
    // For example, if the curve is a standard linear, slope negative to 0,
    //   then at the start of the shake it will have no effect, but at the end
    //   of the shake it will account for 100% of what it should be (so suddenly at the end it goes from whatever arbitrary shake, to 0 shake).
    // If however the curve is constant at 1, it will be 100% at the start, and then 100% at the end, so it will be a sudden snap to
    //   0 shake at the end.
    // A half sine curve will make it have less impact in the middle, and smooth out the transitions.
    [SerializeField]
    private AnimationCurve settleCurve;

    private Vector3 defaultPosition;
    private Quaternion defaultRotation;

    private void Awake()
    {
        defaultPosition = cameraTransform.localPosition;
        defaultRotation = cameraTransform.localRotation;
    }

    /// <summary>
    /// There is no shake in AR mode, since the device pose drives the camera.
    /// </summary>
    public void Shake(float strength, float duration)
    {
        if (GameController.arMode) return;
        StartCoroutine(shake(strength, duration));
    }

    private IEnumerator shake(float strength, float duration)
    {
        if (GameController.arMode) yield break;
        // Strength is clamped to 0..1 and scales the serialized maximums. At 0.5 with a
        // maxLocalTranslation of 0.2, the offset stays within ±0.1.
        float maxPosition = Mathf.Lerp(0f, maxLocalTranslation, Mathf.Clamp01(strength));
        float maxAngle = Mathf.Lerp(0f, maxLocalRotation, Mathf.Clamp01(strength));

        float startTime = Time.time;
        float endTime = Time.time + duration;

        // Random seeds give each axis, and each shake, its own noise track.
        Vector3 perlinPositionOffsets = new Vector3(Random.Range(0f, 100f), Random.Range(0f, 100f), Random.Range(0f, 100f));
        Vector3 perlinRotationOffsets = new Vector3(Random.Range(0f, 100f), Random.Range(0f, 100f), Random.Range(0f, 100f));

        while (Time.time < endTime)
        {
            // Normalized time 0..1 picks the settle factor for this frame.
            float settleMultiplier = settleCurve.Evaluate(Mathf.InverseLerp(startTime, endTime, Time.time));
            cameraTransform.localPosition = defaultPosition + new Vector3(
                settleMultiplier * Mathf.Lerp(-maxPosition, maxPosition, Mathf.PerlinNoise(perlinPositionOffsets.x + Time.time * 20f, 0f)),
                settleMultiplier * Mathf.Lerp(-maxPosition, maxPosition, Mathf.PerlinNoise(perlinPositionOffsets.y + Time.time * 20f, 0f)),
                settleMultiplier * Mathf.Lerp(-maxPosition, maxPosition, Mathf.PerlinNoise(perlinPositionOffsets.z + Time.time * 20f, 0f))
            );
            cameraTransform.localRotation = Quaternion.Euler(
                settleMultiplier * Mathf.Lerp(-maxAngle, maxAngle, Mathf.PerlinNoise(perlinRotationOffsets.x + Time.time * 20f, 0f)),
                settleMultiplier * Mathf.Lerp(-maxAngle, maxAngle, Mathf.PerlinNoise(perlinRotationOffsets.y + Time.time * 20f, 0f)),
                settleMultiplier * Mathf.Lerp(-maxAngle, maxAngle, Mathf.PerlinNoise(perlinRotationOffsets.z + Time.time * 20f, 0f))
            ) * defaultRotation;
            yield return new WaitForEndOfFrame();
        }

        // The rest pose is restored exactly once the shake ends. Shakes that overlap both write
        // the transform, and the last one to finish restores it.
        cameraTransform.localPosition = defaultPosition;
        cameraTransform.localRotation = defaultRotation;
    }
}
