using UnityEngine;

public class DontDestroy : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Runs in Start rather than Awake, so the object survives scene loads only from its first
        // frame on.
        DontDestroyOnLoad(gameObject);
    }

}
