/*
 * Button for picking up the grenade pickup under comparison. If the local player has no grenade
 * space, a press plays an error sound and flickers the full-ammo icon. Otherwise the press starts
 * the fill and press animations, tells all clients to play the pickup animation, and records the
 * slot's current comparison pickup. SelectComparedGrenadePickup then turns both animations off and
 * hands the recorded pickup to the parent slot.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GrenadePickupComparisonButton : MonoBehaviour
{
    GrenadePickup comparedPickup;
    [SerializeField]
    GameObject selectionFill;
    Animator radialFill;
    [SerializeField]
    Image fullAmmo;

    private void Awake()
    {
        // The fill Animator is looked up once from the selection fill's children.
        radialFill = selectionFill.GetComponentInChildren<Animator>();
        fullAmmo.enabled = false;
    }

    public void OnPress()
    {
        // With no local player, the full check is skipped and the press goes ahead.
        if (NetworkedPlayer.myPlayer != null && !NetworkedPlayer.myPlayer.HasGrenadeSpace()) // Button is pressed while full ammo
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error, 1f);
            StartCoroutine(Flicker(fullAmmo));
            return;
        }
        radialFill.SetTrigger("Fill");
        GrenadeSlot slot = GetComponentInParent<GrenadeSlot>();
        if (slot != null)
        {
            // The pickup is captured at press time, so a later change to the slot's comparison
            // pickup does not change what gets selected.
            comparedPickup = slot.currentComparisonPickup;
        }
        GetComponent<Animator>().SetTrigger("Press");
        if (NetworkedPlayer.myPlayer != null)
        {
            NetworkedPlayer.myPlayer.photonView.RPC("PickupGunAnim", PhotonTargets.All);
        }
    }

    public void SelectComparedGrenadePickup()
    {
        GetComponent<Animator>().SetBool("Active", false);
        radialFill.SetBool("Active", false);
        GrenadeSlot slot = GetComponentInParent<GrenadeSlot>();
        if (slot != null)
        {
            slot.SelectComparedGrenadePickup(comparedPickup);
        }
    }

    public void Deactivate()
    {
    }

    IEnumerator Flicker(Image flickerImg)
    {
        // Shows the icon for 0.2 seconds, then hides it again.
        flickerImg.enabled = true;
        yield return new WaitForSeconds(0.2f);
        flickerImg.enabled = false;
    }
}
