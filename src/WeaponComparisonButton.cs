/*
 * Selects a weapon from a comparison view. OnPress records the pickup the parent WeaponSlot is
 * comparing and plays press animations locally and over the network. SelectComparedWeapon later
 * clears the active animations and hands that recorded pickup back to the slot.
 */
using UnityEngine;

public class WeaponComparisonButton : MonoBehaviour
{
    [SerializeField] private GameObject selectionFill;

    /// <summary>
    /// Animator found under selectionFill in Awake; SelectComparedWeapon clears its Active flag.
    /// </summary>
    private Animator radialFill;
    private GunPickup comparedPickup;

    private void Awake()
    {
        radialFill = selectionFill.GetComponentInChildren<Animator>();
    }

    public void OnPress()
    {
        WeaponSlot weaponSlot = GetComponentInParent<WeaponSlot>();
        if (weaponSlot != null)
        {
            // Recorded at press time. If OnPress never ran, or no WeaponSlot parent was found, a
            // later SelectComparedWeapon passes null or an earlier pickup.
            comparedPickup = weaponSlot.currentComparisonPickup;
        }

        GetComponent<Animator>().SetTrigger("Press");

        if (NetworkedPlayer.myPlayer != null)
        {
            // Sent with PhotonTargets.All, so the pickup animation runs on every client, including
            // this one.
            NetworkedPlayer.myPlayer.photonView.RPC("PickupGunAnim", PhotonTargets.All);
        }
    }

    public void SelectComparedWeapon()
    {
        GetComponent<Animator>().SetBool("Active", false);
        radialFill.SetBool("Active", false);

        WeaponSlot weaponSlot = GetComponentInParent<WeaponSlot>();
        if (weaponSlot != null)
        {
            weaponSlot.SelectComparedWeapon(comparedPickup);
        }

    }


    public void Deactivate()
    {

    }
}
