/*
 * Lets the local player take the health pickup that the parent HealthSlot is comparing. When the
 * player has no health pack space, OnPress plays an error sound and flashes the full image.
 * Otherwise it plays the fill and press animations, stores the slot's pickup and sends
 * PickupOtherAnim to all players. SelectComparedHealthPickup later turns off both animators and
 * passes the stored pickup to the slot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class HealthPickupComparisonButton : MonoBehaviour
{

    /// <summary>
    /// Set in OnPress; it stays null if no parent HealthSlot was found then.
    /// </summary>
    HealthPickup comparedPickup;

    [SerializeField]
    GameObject selectionFill;
    [SerializeField]
    Image fullAmmo;

    Animator radialFill;
    private void Awake()
    {
        radialFill = selectionFill.GetComponentInChildren<Animator>();
        fullAmmo.enabled = false;
    }

    public void OnPress()
    {
        // When myPlayer is null, the space check is skipped and the press goes ahead.
        if (NetworkedPlayer.myPlayer != null && !NetworkedPlayer.myPlayer.HasHealthPackSpace())
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error, 1f);
            StartCoroutine(Flicker(fullAmmo));
        }
        else
        {
            radialFill.SetTrigger("Fill");
            var slot = GetComponentInParent<HealthSlot>();
            if (slot != null)
            {
                // Stored at press time, so the later selection uses this pickup even if the slot
                // changes its comparison.
                comparedPickup = slot.currentComparisonPickup;
            }
            GetComponent<Animator>().SetTrigger("Press");
            if (NetworkedPlayer.myPlayer != null)
            {
                NetworkedPlayer.myPlayer.photonView.RPC("PickupOtherAnim", PhotonTargets.All);
            }
        }
    }

    public void SelectComparedHealthPickup()
    {
        GetComponent<Animator>().SetBool("Active", false);
        radialFill.SetBool("Active", false);
        var slot = GetComponentInParent<HealthSlot>();
        if (slot != null)
        {
            slot.SelectComparedHealthPickup(comparedPickup);
        }
    }

    public void Deactivate()
    {
    }

    /// <summary>
    /// Shows the image for 0.2 seconds; each press starts its own coroutine.
    /// </summary>
    IEnumerator Flicker(Image flickerImg)
    {
        flickerImg.enabled = true;
        yield return new WaitForSeconds(0.2f);
        flickerImg.enabled = false;
    }
}
