/*
 * Records the comparison pickup held by the parent ClothingSlot when pressed, plays the local
 * "Press" trigger and, when a local networked player exists, sends the PickupOtherAnim RPC to all
 * clients. SelectComparedClothing later turns off both animators' Active flags and hands the
 * stored pickup to the slot, so OnPress has to run first or a null pickup is passed.
 */
using UnityEngine;

public class ClothingComparisonButton : MonoBehaviour {

    private ClothingPickup comparedPickup;

    [SerializeField]
    GameObject selectionFill;

    private Animator radialFill;

    void Awake() {
        // selectionFill must be assigned in the inspector, and the first Animator found under it
        // drives the radial fill.
        radialFill = selectionFill.GetComponentInChildren<Animator>();
    }

    public void OnPress() {
        ClothingSlot slot = GetComponentInParent<ClothingSlot>();
        if(slot != null) {
            comparedPickup = slot.currentComparisonPickup;
        }
        GetComponent<Animator>().SetTrigger("Press");
        if(NetworkedPlayer.myPlayer != null) {
            NetworkedPlayer.myPlayer.photonView.RPC("PickupOtherAnim", PhotonTargets.All);
        }
    }

    public void SelectComparedClothing() {
        GetComponent<Animator>().SetBool("Active", false);
        radialFill.SetBool("Active", false);
        ClothingSlot slot = GetComponentInParent<ClothingSlot>();
        if(slot != null) {
            slot.SelectComparedClothing(comparedPickup);
        }
    }

    public void Deactivate() {

    }
}
