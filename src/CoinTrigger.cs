/*
 * Caches the PickupCoin found on this object or its parents when the object starts.
 */
using UnityEngine;

public class CoinTrigger : MonoBehaviour {
    [SerializeField] private LayerMask magnetOccludeMask;

    private PickupCoin parentCoin;

    private void Start() {
        parentCoin = GetComponentInParent<PickupCoin>();
    }
}
