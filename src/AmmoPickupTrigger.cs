/*
 * Counts trigger contacts per locally owned player so that a pickup is attempted once per entry.
 * Ammo is only requested on the first contact, and leaving the trigger clears the record.
 */
using System.Collections.Generic;
using UnityEngine;

public class AmmoPickupTrigger : WorldPickupTrigger {
    [SerializeField]
    private AmmoPickup ammoPickup;

    /// <summary>
    /// Only the first enter calls TryGetAmmo; further enters from other colliders only raise the
    /// count.
    /// </summary>
    private Dictionary<NetworkedPlayer, int> playerContacts = new Dictionary<NetworkedPlayer, int>();

    protected override void OnTriggerEnter(Collider other) {
        if (ColliderDictionaryManager.Instance.TryGet(other, out NetworkedPlayer player)) {
            if (player != null) {
                if (!player.photonView.isMine)
                    return;

                if (playerContacts.ContainsKey(player)) {
                    playerContacts[player]++;
                } else {
                    playerContacts.Add(player, 1);
                    player.TryGetAmmo(ammoPickup);
                }
            }
        }
    }

    protected override void OnTriggerExit(Collider other) {
        if (ColliderDictionaryManager.Instance.TryGet(other, out NetworkedPlayer player)) {
            if (player != null) {
                if (!player.photonView.isMine)
                    return;

                // Removes the whole entry regardless of the count, so the next enter tries again.
                playerContacts.Remove(player);
            }
        }
    }

    public void Enable() {
        transform.localPosition = Vector3.zero;
    }

    public void Disable() {
        // Moves the trigger 1000 units away on each axis instead of deactivating it.
        transform.localPosition = Vector3.one * 1000f;
    }
}
