/*
 * Keeps the last awakened camera in a static field. Capture then poses it by moving and turning
 * its parent, renders one frame into the camera's target and reports to CaptureManager.
 * SaveCapture passes that texture on.
 */
using UnityEngine;

public class KillCaptureCamera : MonoBehaviour
{
    new private Camera camera;

    static private KillCaptureCamera kcc;
    private void Awake() {
        kcc = this;
        camera = GetComponent<Camera>();
    }

    static public void Capture(Vector3 position, Vector3 target, bool good) {
        // A capture that is not good is skipped once CaptureManager already holds a good one.
        if (kcc == null || (!good && CaptureManager.HasGoodCapture())) return;

        if (kcc.camera != null) {
            kcc.transform.parent.position = target;
            kcc.transform.parent.forward = (target - position).normalized;
            // The camera sits behind the target by the distance between the points, which puts it
            // back at position, looking at target.
            kcc.transform.localPosition = new Vector3(0, 0, -(target - position).magnitude);
            int i = 0;
            // While the raycast on mask 1024, from 5 units behind the camera to the target, is
            // blocked, the parent yaws 30 degrees. Twelve turns make a full circle.
            while (Physics.Raycast(kcc.transform.position - (kcc.transform.forward * 5f), kcc.transform.forward, Mathf.Abs(kcc.transform.localPosition.z) + 5f, 1024) && i < 12) {
                kcc.transform.parent.Rotate(new Vector3(0, 30f, 0));
                ++i;
            }
            kcc.camera.Render();
            if (good) CaptureManager.CapturedGood();
            else CaptureManager.Captured();
        }
    }

    static public void SaveCapture() {
        if (kcc != null) {
            CaptureManager.SaveCapture(kcc.camera.targetTexture);
        }
    }
}
