using UnityEngine;
using UnityEngine.SpatialTracking;

[RequireComponent(typeof(TrackedPoseDriver))]
public class ArCoreCameraScaler : MonoBehaviour {
    private static Vector3 offset = Vector3.zero;

    public static void SetOffset(Vector3 untransformedOffset) {
        // The offset is stored already multiplied by 30 so it can be subtracted after scaling.
        offset = untransformedOffset * 30f;
    }

    // The position last written here: a frame that still finds it has no new pose to scale.
    private Vector3 scaledPosition;

    void Update() {
        // This rescales localPosition in place, once for each pose the pose driver writes.
        if (transform.localPosition != scaledPosition) {
            scaledPosition = TransformPoint(transform.localPosition);
            transform.localPosition = scaledPosition;
        }
    }

    /// <summary>
    /// Scales by 30, then shifts. InverseTransformPoint undoes both in reverse order. With zero
    /// offset, (1,0,0) becomes (30,0,0).
    /// </summary>
    public static Vector3 TransformPoint(Vector3 pt) {
        pt *= 30f;
        pt -= offset;
        return pt;
    }
    public static Vector3 InverseTransformPoint(Vector3 pt) {
        pt += offset;
        pt /= 30f;
        return pt;
    }
}
