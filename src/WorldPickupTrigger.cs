/*
 * Relays players entering or leaving this trigger to the owning WorldPickup's register and
 * deregister hooks. Enable and Disable switch it by moving it between its parent's origin and
 * local (1000, 1000, 1000), rather than turning the collider off.
 */
using UnityEngine;

public class WorldPickupTrigger : MonoBehaviour
{
    [SerializeField]
    private WorldPickup worldPickup;

    protected virtual void OnTriggerEnter(Collider other)
    {
        NetworkedPlayer player;
        if (ColliderDictionaryManager.Instance.TryGet<NetworkedPlayer>(other, out player) && player != null)
        {
            worldPickup.RegisterWithPlayer(player);
        }
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        NetworkedPlayer player;
        if (ColliderDictionaryManager.Instance.TryGet<NetworkedPlayer>(other, out player) && player != null)
        {
            worldPickup.DeregisterWithPlayer(player);
        }
    }

    public void Enable()
    {
        transform.localPosition = Vector3.zero;
    }

    public void Disable()
    {
        transform.localPosition = Vector3.one * 1000f;
    }
}
