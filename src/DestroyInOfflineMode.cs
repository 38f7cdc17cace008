using UnityEngine;

/// <summary>
/// This is placed on objects that should not exist for offline mode.
/// </summary>
public class DestroyInOfflineMode : MonoBehaviour
{
    void OnEnable()
    {
        // The check runs on every enable, so an object enabled later is removed too.
        if(NetworkManagerTorrinex.IsInOfflineMode() == true)
        {
            Destroy(this.gameObject);
        }        
    }
    
}
