/*
 * Drives the grenade slot's UI through Animator triggers and bools, and forwards grenade use and
 * pickup requests to the local NetworkedPlayer. Populate reacts to the grenade count, and
 * lastCount lets it notice when the count rises. SetComparison stores the pickup being compared,
 * and SelectComparedGrenadePickup only acts when its argument matches that stored pickup.
 * UseGrenade asks the player to throw and then plays either the press feedback or the error
 * feedback.
 */
using UnityEngine;


public class GrenadeSlot : MonoBehaviour
{
    [SerializeField]
    private Animator radialAnimator;
    [SerializeField]
    private Animator cooldownAnimator;

    [HideInInspector]
    public GrenadePickup currentComparisonPickup;

    private Animator[] animator;

    #region Unity Functions

    /// <summary>
    /// Caches every Animator on this object and its children, so that SetComparison can toggle
    /// "Active" on all of them together.
    /// </summary>
    private void Awake()
    {
        animator = GetComponentsInChildren<Animator>();
    }
    #endregion

    /// <summary>
    /// Starts at 0, so the first positive count passed to Populate plays the equip sound.
    /// </summary>
    private int lastCount;

    #region Public Functions
    public void Populate (int count)
    {
        if (radialAnimator != null)
        {
            // A fill that has completed ("RadialFull") is reset on each repopulate.
            if (radialAnimator.GetCurrentAnimatorStateInfo(0).IsName("RadialFull"))
            {
                radialAnimator.SetTrigger("Clear");
            }
        }
        
        // Sound plays only on an increase, e.g. lastCount 2 and count 3 plays it, while count 2 or
        // 1 does not; a count of 0 never plays it.
        if (count > 0 && count > lastCount)
        {
            SoundManager.PlaySound2D(GameSound.Gameplay_Equip_Weapon);
        }
        lastCount = count;
    }

    public void SetComparison(GrenadePickup forPickup)
    {
        if(forPickup == null)
        {
            // Animators are reset only when a comparison was active, so repeated null calls do
            // nothing.
            if(currentComparisonPickup != null)
            {
                foreach(Animator a in animator)
                {
                    a.SetBool("Active", false);
                }
            }
        }
        else
        {
            foreach(Animator a in animator)
            {
                if (!a.GetBool("Active"))
                {
                    a.SetBool("Active", true);
                }
            }
        }

        currentComparisonPickup = forPickup;
    }

    public void SelectComparedGrenadePickup(GrenadePickup referencePickup)
    {
        if (currentComparisonPickup != null)
        {
            // The pickup must be the one currently compared, and a local player must exist, before
            // the RPC carrying that player's view ID is sent to the master client.
            if (currentComparisonPickup == referencePickup && NetworkedPlayer.myPlayer != null)
            {
                if (NetworkedPlayer.myPlayer.HasGrenadeSpace())
                {
                    currentComparisonPickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, NetworkedPlayer.myPlayer.photonView.viewID);
                }
            }
        }
    }
    #endregion

    public void UseGrenade()
    {
        bool successfulUse = false;
        if (NetworkedPlayer.myPlayer != null)
        {
            successfulUse = NetworkedPlayer.myPlayer.UseGrenade();
        }

        if (successfulUse)
        {
            cooldownAnimator.SetTrigger("Press");
        }
        else
        {
            // The Error trigger is set only while the cooldown is idle, so it does not interrupt a
            // running cooldown; the error sound plays on every failure.
            if (cooldownAnimator.GetCurrentAnimatorStateInfo(0).IsName("CooldownIdle"))
            {
                cooldownAnimator.SetTrigger("Error");
            }
            SoundManager.PlaySound2D(GameSound.Menu_Error);
        }
    }
}
