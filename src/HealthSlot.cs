using UnityEngine;

public class HealthSlot : MonoBehaviour
{
    [SerializeField]
    private Animator radialAnimator;

    [HideInInspector]
    public HealthPickup currentComparisonPickup;

    private Animator[] animator;
    private int lastCount;

    private void Awake()
    {
        animator = GetComponentsInChildren<Animator>();
    }

    public void Populate(int count)
    {
        if (radialAnimator != null && radialAnimator.GetCurrentAnimatorStateInfo(0).IsName("RadialFull"))
        {
            radialAnimator.SetTrigger("Clear");
        }

        // The grab sound plays only when the count rises, not when a pack is used.
        if (count > lastCount)
        {
            SoundManager.PlaySound2D(GameSound.Gameplay_Pickup_Health_Grab);
        }
        lastCount = count;
    }

    public void SetComparison(HealthPickup forPickup)
    {
        // Animators switch off only when a comparison was showing, and on only when one starts.
        if (forPickup == null ? currentComparisonPickup != null : currentComparisonPickup == null)
        {
            foreach (Animator a in animator)
            {
                a.SetBool("Active", forPickup != null);
            }
        }
        currentComparisonPickup = forPickup;
    }

    /// <summary>
    /// Only the pickup still compared is requested, and only with room for another pack.
    /// </summary>
    public void SelectComparedHealthPickup(HealthPickup referencePickup)
    {
        if (currentComparisonPickup != null && currentComparisonPickup == referencePickup &&
            NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.HasHealthPackSpace())
        {
            currentComparisonPickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, NetworkedPlayer.myPlayer.photonView.viewID);
        }
    }

    public void UseHealthPack()
    {
        if (NetworkedPlayer.myPlayer == null || !NetworkedPlayer.myPlayer.UseHealthPack())
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error);
        }
    }
}
