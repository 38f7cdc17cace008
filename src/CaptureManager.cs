/*
 * Keeps one object alive across scene loads that holds the most recent capture texture. Static
 * flags record whether any capture has happened, and whether a good one has. Because the flags and
 * the instance are static, callers need no reference to the object.
 */
using UnityEngine;

public class CaptureManager : MonoBehaviour
{
    private static CaptureManager cm;
    private static bool hasCapture = false;
    private static bool hasGoodCapture = false;
    [SerializeField]
    private Texture2D lastCapture;

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        // The newest Awake becomes the instance, destroys any earlier one with its capture, and
        // clears the capture flags.
        if (cm != null && cm != this)
        {
            if (cm.lastCapture != null) Destroy(cm.lastCapture);
            Destroy(cm.gameObject);
        }
        cm = this;
        Reset();
    }

    public static void Reset()
    {
        hasCapture = false;
        hasGoodCapture = false;
    }

    public static void Captured()
    {
        hasCapture = true;
    }

    /// <summary>
    /// A good capture also counts as a capture, so both flags are set.
    /// </summary>
    public static void CapturedGood()
    {
        hasCapture = true;
        hasGoodCapture = true;
    }

    public static bool HasCapture()
    {
        return hasCapture;
    }

    public static bool HasGoodCapture()
    {
        return hasGoodCapture;
    }

    /// <summary>
    /// This does nothing until an instance has run Awake. The previous texture is destroyed before
    /// it is replaced, so only one is kept. ReadPixels copies from the active render target, so
    /// target is made active for the copy and active is cleared afterwards.
    /// </summary>
    public static void SaveCapture(RenderTexture target)
    {
        if (cm == null || target == null) return;

        if (cm.lastCapture != null) Destroy(cm.lastCapture);
        cm.lastCapture = new Texture2D(target.width, target.height, TextureFormat.ARGB32, true);

        RenderTexture.active = target;
        cm.lastCapture.ReadPixels(new Rect(0, 0, target.width, target.height), 0, 0, true);
        cm.lastCapture.Apply();
        RenderTexture.active = null;
    }
}
