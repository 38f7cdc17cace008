/*
 * Drives one weapon slot of the HUD. It shows a 3D model of the equipped gun and, optionally, one
 * of a gun pickup under comparison, both rendered on the UI layer. It also shows ammo text and
 * bars and short flicker cues. Populate and SetComparison build a Gun from a descriptor, recycle
 * the gun shown before, centre the model's visible bounds on a marker and shrink it to fit between
 * four limit transforms. The descriptor stored by Populate is the baseline for SetComparison's
 * stat images. The pickup stored by SetComparison is reused by UpdateAmmo, and
 * SelectComparedWeapon sends a pickup request only when its argument matches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeaponSlot : MonoBehaviour
{
    [SerializeField]
    private RectTransform centerTransform;

    [SerializeField]
    private RectTransform weaponParentTransform;

    [SerializeField]
    private RectTransform scalerTransform;

    [SerializeField]
    private RectTransform leftLimit;

    [SerializeField]
    private RectTransform rightLimit;

    [SerializeField]
    private RectTransform bottomLimit;

    [SerializeField]
    private RectTransform topLimit;

    /// <summary>
    /// Indexed by the rarity enum's integer value; a rarity at or beyond the array's length leaves
    /// the background colour unchanged.
    /// </summary>
    [SerializeField]
    private Color[] rarityColors;

    [SerializeField]
    private Color[] rarityColors_outline;

    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private RectTransform comparisonCenterTransform;

    [SerializeField]
    private RectTransform comparisonGunParentTransform;

    [SerializeField]
    private RectTransform comparisonScalerTransform;

    [SerializeField]
    private RectTransform comparisonLeftLimit;

    [SerializeField]
    private RectTransform comparisonRightLimit;

    [SerializeField]
    private RectTransform comparisonBottomLimit;

    [SerializeField]
    private RectTransform comparisonTopLimit;

    [SerializeField]
    private Image comparisonBackgroundImage;

    /// <summary>
    /// Each stat array is expected to hold exactly three images, in the order higher, lower, equal;
    /// SetStatVisual ignores any other length.
    /// </summary>
    [SerializeField]
    private Image[] damageStatImages;

    [SerializeField]
    private Image[] rateOfFireStatImages;

    [SerializeField]
    private Image[] accuracyStatImages;

    [SerializeField]
    private Image[] capacityStatImages;

    [SerializeField]
    private CanvasGroup flash;

    [SerializeField]
    private Text ammoText;

    [SerializeField]
    private Text ammoText_plus;

    [SerializeField]
    private LayoutElement ammoBar;

    [SerializeField]
    private Image bonusAmmoBar;

    [SerializeField]
    private Image currentAmmo;

    [SerializeField]
    private LayoutElement comparisonAmmoBar;

    [SerializeField]
    private Text comparisonAmmoText;

    [SerializeField]
    private Image moreAmmo;

    [SerializeField]
    private Image fullAmmo;

    [SerializeField]
    private Image dryFire;

    [SerializeField]
    private Animator radialAnimator;

    /// <summary>
    /// Baseline for the comparison stat images; it stays null until the first Populate whose gun
    /// could be built.
    /// </summary>
    private Gun.GunDescriptor currentDescriptor;

    /// <summary>
    /// Set only by SetComparison, and only to a pickup whose gun could be built; otherwise null.
    /// </summary>
    [HideInInspector]
    public GunPickup currentComparisonPickup;

    /// <summary>
    /// Capacity range mapped onto the ammo bar width. Totals at or below ammoMin get ammoMinWidth,
    /// and totals at or above ammoMax get ammoMaxWidth.
    /// </summary>
    public float ammoMax = 350;

    public float ammoMin = 150;

    public float ammoMinWidth = 80f;

    private float ammoMaxWidth = 185f;

    /// <summary>
    /// Every Animator under this object, its own included, collected once in Awake; SetComparison
    /// drives their Active bool.
    /// </summary>
    private Animator[] animator;
    private Job dryFireJob;

    private void Awake()
    {
        animator = GetComponentsInChildren<Animator>();
    }

    public void Populate(Gun.GunDescriptor withDescriptor, bool alreadyCarrying)
    {
        // When no gun can be built from the descriptor, nothing changes, including
        // currentDescriptor.
        Gun gun = Gun.CreateFromDescriptor(withDescriptor);
        if (gun != null)
        {
            backgroundImage.gameObject.SetActive(true);

            //Clear your radial
            if (radialAnimator != null)
            {
                if (radialAnimator.GetCurrentAnimatorStateInfo(0).IsName("RadialFull"))
                {
                    radialAnimator.SetTrigger("Clear");
                }

            }

            // A flash and an equip sound mark a newly taken weapon. Re-showing one already carried
            // skips both, and the sound also waits until the local player has spawned.
            if (!alreadyCarrying)
            {
                flash.alpha = 1f;
                if(NetworkedPlayer.myPlayer!=null && NetworkedPlayer.myPlayer.hasSpawned)
                {
                    SoundManager.PlaySound2D(GameSound.Gameplay_Equip_Weapon, 1f);
                }
            }


            // Recycle everything in the weapon spot first
            Gun[] guns = weaponParentTransform.GetComponentsInChildren<Gun>();
            // The new gun is not yet parented here, so only previously shown guns are recycled.
            foreach(var g in guns)
            {
                g.Recycle();
            }

            //Hide the laser if it is active
            LaserPointer[] laser= gun.GetComponentsInChildren<LaserPointer>();
            foreach(var l in laser)
            {
                l.Hide();
            }

            //Reset the size scaler object under the center's parent
            scalerTransform.SetParent(centerTransform.parent);
            // The scaler and the weapon parent are both reset to unit scale at the centre's parent
            // before measuring, so the bounds below reflect the gun's unscaled size rather than
            // the previous fit.
            scalerTransform.localScale = Vector3.one;
            scalerTransform.localPosition = Vector3.zero;
            scalerTransform.localRotation = Quaternion.identity;

            //Reset weaponParentTransform to the origin of the center's parent
            weaponParentTransform.SetParent(centerTransform.parent);
            weaponParentTransform.localPosition = Vector3.zero;

            //Set up the gun object under the weaponParentTransform
            gun.transform.SetParent(weaponParentTransform);
            gun.transform.localScale = Vector3.one;
            gun.transform.localRotation = Quaternion.identity;
            gun.transform.localPosition = Vector3.zero;

            // Renderers are gathered including inactive ones. A part under an attachment counts
            // only if that attachment is an enabled non-magazine or the gun's default magazine, so
            // alternative magazines do not affect the fitted size.
            List<MeshRenderer> rends = new List<MeshRenderer>();

            // Include mesh renderers that are not attachments, active non-magazine attachments, or default magazines
            foreach(var meshRend in gun.GetComponentsInChildren<MeshRenderer>(true))
            {
                GunAttachment attachment = meshRend.GetComponentInParent<GunAttachment>();
                if (attachment == null ||
                    (attachment.isActiveAndEnabled && attachment.type != GunAttachment.Type.MAGAZINE) ||
                    (attachment.type == GunAttachment.Type.MAGAZINE && gun.IsDefaultAttachment(attachment)))
                {
                    rends.Add(meshRend);
                }
            }

            // Bounds are world-space and start from the first renderer whose own GameObject is
            // active. If none qualifies, they stay zero-sized at the origin and the scale below
            // stays 1.
            Bounds bounds = new Bounds();
            bool isFirst = true;
            foreach(MeshRenderer rend in rends)
            {
                if (!rend.gameObject.activeSelf)
                {
                    continue;
                }

                if(isFirst)
                {
                    bounds = rend.bounds;
                    isFirst = false;
                }
                else
                {
                    bounds.Encapsulate(rend.bounds);
                }
            }
            rends.Clear();

            // Shifts the gun so the centre of its visible bounds lands on centerTransform,
            // wherever the model's pivot is.
            Vector3 offsetFromCenter = centerTransform.position - bounds.center;
            weaponParentTransform.position = weaponParentTransform.position + offsetFromCenter;

            float xLimitDist = rightLimit.position.x - leftLimit.position.x;
            float yLimitDist = topLimit.position.y - bottomLimit.position.y;

            // Width is fitted first, then height on the already reduced size, so the scale ends as
            // the smaller of the two ratios and never above 1. Example: bounds 4 x 3 in a 2 x 1
            // area give 0.5 from the width; the scaled height 1.5 exceeds 1, so the scale becomes
            // 0.5 * 1 / 1.5 = 1/3.
            float scale = 1f;
            if(bounds.size.x > xLimitDist)
            {
                scale = xLimitDist / bounds.size.x;
            }

            if(bounds.size.y * scale > yLimitDist)
            {
                scale *= yLimitDist / (bounds.size.y * scale);
            }

            //Scale the object
            weaponParentTransform.SetParent(scalerTransform, true);
            // The weapon parent was reattached with its world pose kept, so scaling the scaler
            // shrinks the gun about the scaler's pivot instead of resetting its placement.
            scalerTransform.localScale = Vector3.one * scale;

            if ((int)withDescriptor.rarity < rarityColors.Length)
            {
                backgroundImage.color = rarityColors[(int)withDescriptor.rarity];
            }

            // Make sure it renders on the UI layer
            Util.SetLayerRecursively(gun.gameObject, LayerMask.NameToLayer("UI"));

            // Stored only after the model is fully set up; SetComparison reads it as the baseline.
            currentDescriptor = withDescriptor;
        }
    }

    /// <summary>
    /// A null pickup, or one without a descriptor, clears the comparison and currentComparisonPickup.
    /// </summary>
    public void SetComparison(GunPickup forPickup)
    {
        // The compared gun is built only when the pickup carries a descriptor, and a failed build
        // is handled like a null pickup.
        Gun comparedGun = null;
        if (forPickup != null && forPickup.gunDescriptor != null)
        {
            comparedGun = Gun.CreateFromDescriptor(forPickup.gunDescriptor);
        }

        if (comparedGun != null)
        {
            // Active is raised only on the change from no comparison to one, so swapping between
            // pickups does not re-trigger the animators.
            if (currentComparisonPickup == null)
            {
                foreach (Animator a in animator)
                {
                    a.SetBool("Active", true);
                }
            }

            // Recycle everything in the Comparison Gun spot first
            Gun[] guns = comparisonGunParentTransform.GetComponentsInChildren<Gun>();
            foreach (var g in guns)
            {
                g.Recycle();
            }

            //Hide the laser if it is active
            LaserPointer[] laser = comparedGun.GetComponentsInChildren<LaserPointer>();
            foreach (var l in laser)
            {
                l.Hide();
            }

            //Reset the size scaler object under the comparison center's parent
            comparisonScalerTransform.SetParent(comparisonCenterTransform.parent);
            // The same reset, centring and fitting as in Populate, applied to the comparison
            // transforms.
            comparisonScalerTransform.localScale = Vector3.one;
            comparisonScalerTransform.localPosition = Vector3.zero;
            comparisonScalerTransform.localRotation = Quaternion.identity;

            //Reset comparisonGunParentTransform to the origin of the comparison center's parent
            comparisonGunParentTransform.SetParent(comparisonCenterTransform.parent);
            comparisonGunParentTransform.localPosition = Vector3.zero;

            //Set up the gun object under the comparisonGunParentTransform
            comparedGun.transform.SetParent(comparisonGunParentTransform);
            comparedGun.transform.localScale = Vector3.one;
            comparedGun.transform.localRotation = Quaternion.identity;
            comparedGun.transform.localPosition = Vector3.zero;

            List<MeshRenderer> rends = new List<MeshRenderer>();

            // Include mesh renderers that are not attachments, active non-magazine attachments, or default magazines
            foreach (var meshRend in comparedGun.GetComponentsInChildren<MeshRenderer>(true))
            {
                GunAttachment attachment = meshRend.GetComponentInParent<GunAttachment>();
                if (attachment == null ||
                    (attachment.isActiveAndEnabled && attachment.type != GunAttachment.Type.MAGAZINE) ||
                    (attachment.type == GunAttachment.Type.MAGAZINE && comparedGun.IsDefaultAttachment(attachment)))
                {
                    rends.Add(meshRend);
                }
            }

            Bounds bounds = new Bounds();
            bool isFirst = true;
            foreach (MeshRenderer rend in rends)
            {
                if (!rend.gameObject.activeSelf)
                {
                    continue;
                }

                if (isFirst)
                {
                    bounds = rend.bounds;
                    isFirst = false;
                }
                else
                {
                    bounds.Encapsulate(rend.bounds);
                }
            }
            rends.Clear();

            Vector3 offsetFromCenter = comparisonCenterTransform.position - bounds.center;
            comparisonGunParentTransform.position = comparisonGunParentTransform.position + offsetFromCenter;

            float xLimitDist = comparisonRightLimit.position.x - comparisonLeftLimit.position.x;
            float yLimitDist = comparisonTopLimit.position.y - comparisonBottomLimit.position.y;

            float scale = 1f;
            if (bounds.size.x > xLimitDist)
            {
                scale = xLimitDist / bounds.size.x;
            }

            if (bounds.size.y * scale > yLimitDist)
            {
                scale *= yLimitDist / (bounds.size.y * scale);
            }

            //Scale the object
            comparisonGunParentTransform.SetParent(comparisonScalerTransform, true);
            comparisonScalerTransform.localScale = Vector3.one * scale;

            // Uses the same rarityColors table as the equipped slot.
            if ((int)forPickup.gunDescriptor.rarity < rarityColors.Length)
            {
                comparisonBackgroundImage.color = rarityColors[(int)forPickup.gunDescriptor.rarity];
            }

            // Make sure it renders on the UI layer
            Util.SetLayerRecursively(comparedGun.gameObject, LayerMask.NameToLayer("UI"));

            // Highlight the stat panels based upon the stat differences from our equipped gun
            SetStatVisual(damageStatImages, currentDescriptor!=null? currentDescriptor.damageStat : float.NegativeInfinity, forPickup.gunDescriptor.damageStat);
            // With no equipped gun the baseline is negative infinity, so every finite stat of the
            // pickup shows as higher. Capacity is compared on base values only, without bonus
            // capacity.
            SetStatVisual(rateOfFireStatImages, currentDescriptor != null ? currentDescriptor.rateOfFireStat : float.NegativeInfinity, forPickup.gunDescriptor.rateOfFireStat);
            SetStatVisual(accuracyStatImages, currentDescriptor != null ? currentDescriptor.accuracyStat : float.NegativeInfinity, forPickup.gunDescriptor.accuracyStat);
            SetStatVisual(capacityStatImages, currentDescriptor != null ? currentDescriptor.capacity : float.NegativeInfinity, forPickup.gunDescriptor.capacity);
        }
        else
        {
            // Any null or failed comparison lowers Active on every animator, even when it was
            // already down.
            foreach (Animator a in animator)
            {
                a.SetBool("Active", false);
            }
        }
        // Also cleared when building fails, so UpdateAmmo and SelectComparedWeapon stop using the
        // previous pickup.
        currentComparisonPickup = comparedGun != null ? forPickup : null;
    }

    /// <summary>
    /// Enables exactly one of the three images: index 0 when newStat is greater, 1 when smaller and
    /// 2 when equal. Arrays of any other length are left untouched.
    /// </summary>
    private void SetStatVisual(Image[] withImages, float oldStat, float newStat)
    {
        if (withImages.Length != 3)
        {
            return;
        }

        if (newStat > oldStat)
        {
            // Turn on the first image, turn off the other two
            withImages[0].enabled = true;
            withImages[1].enabled = false;
            withImages[2].enabled = false;
        }
        else if (newStat < oldStat)
        {
            // Turn on the second image, turn off the other two
            withImages[0].enabled = false;
            withImages[1].enabled = true;
            withImages[2].enabled = false;
        }
        else
        {
            // Turn on the third image, turn off the other two
            withImages[0].enabled = false;
            withImages[1].enabled = false;
            withImages[2].enabled = true;
        }
    }

    /// <summary>
    /// Sends the request only for the pickup currently on display, so a stale reference does
    /// nothing. The PickUp RPC goes to the master client with the local player's view ID, and its
    /// outcome is not handled here.
    /// </summary>
    public void SelectComparedWeapon(GunPickup referencePickup)
    {
        if(currentComparisonPickup != null &&
            currentComparisonPickup == referencePickup &&
            NetworkedPlayer.myPlayer != null)
        {
            currentComparisonPickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, new object[] { NetworkedPlayer.myPlayer.photonView.viewID });
        }
    }

    private void Update()
    {
        // Fades the flash set by Populate exponentially: each frame removes 5 * deltaTime of the
        // remaining alpha, about 8% per frame at 60 fps.
        if (flash.alpha != 0)
        {
            flash.alpha = Mathf.Lerp(flash.alpha, 0f, 5f * Time.deltaTime);
        }
    }

    /// <summary>
    /// Base capacity and bonus capacity arrive separately; their sum is the full amount that the
    /// ammo bars measure against.
    /// </summary>
    public void UpdateAmmo(int ammo, int capacity, int bonusCapacity)
    {
        if(!ammoText.gameObject.activeSelf)
        {
            ammoText.gameObject.SetActive(true);
        }

        if (bonusCapacity > 0)
        {
            ammoText_plus.gameObject.SetActive(true);
        }
        else
        {
            ammoText_plus.gameObject.SetActive(false);
        }

        ammoText.text = string.Format("{0}", ammo);

        float curAmmo = ammo;
        float curCap = capacity;
        float bonusCap = bonusCapacity;

        if (currentAmmo != null)
        {
            // The fill is ammo / (capacity + bonus), clamped to 0..1. A zero total gives 0,
            // because InverseLerp returns 0 when both ends are equal.
            currentAmmo.fillAmount = Mathf.InverseLerp(0, curCap + bonusCap, curAmmo);
        }

        if (ammoBar != null)
        {
            // Example with the defaults: a total of 250 lies halfway between 150 and 350, so the
            // width lies halfway between 80 and 185, at 132.5.
            ammoBar.minWidth = Mathf.Lerp(ammoMinWidth, ammoMaxWidth, Mathf.InverseLerp(ammoMin, ammoMax, curCap + bonusCap));
        }

        if (bonusAmmoBar != null)
        {
            if (bonusCapacity > 0)
            {
                // The bonus segment never drops below a 0.1 fill while any bonus exists. For
                // example, capacity 300 with bonus 10 gives 10 / 310, about 0.03, which is shown
                // as 0.1.
                bonusAmmoBar.fillAmount = Mathf.Max(Mathf.InverseLerp(0, curCap + bonusCap, bonusCap), 0.1f);
            }
            else
            {
                bonusAmmoBar.fillAmount = 0f;
            }
        }

        if (currentComparisonPickup != null)
        {
            float comparedCapacity = currentComparisonPickup.gunDescriptor.capacity;

            if (comparisonAmmoBar != null)
            {
                // The compared width adds the current bonus to the pickup's base capacity, so both
                // bars are sized with the same bonus.
                comparisonAmmoBar.minWidth = Mathf.Lerp(ammoMinWidth, ammoMaxWidth, Mathf.InverseLerp(ammoMin, ammoMax, comparedCapacity + bonusCap));
            }
        }


    }

    public void GotAmmo()
    {
        StartCoroutine(Flicker(moreAmmo));
    }

    public void DeniedAmmo()
    {
        StartCoroutine(Flicker(fullAmmo));
    }

    public void DryFired()
    {
        if (dryFire != null)
        {
            // A new dry-fire flicker starts only when there is no earlier job or it no longer
            // reports running, so rapid dry fires do not stack.
            if (dryFireJob == null || !dryFireJob.running)
            {
                dryFireJob = new Job(Flicker(dryFire), true);
            }
        }
    }

    /// <summary>
    /// Shows the image for 0.2 seconds of scaled time. Overlapping flickers on one image share it,
    /// and whichever finishes first turns it off.
    /// </summary>
    private IEnumerator Flicker(Image flickerImg)
    {
        flickerImg.enabled = true;
        yield return new WaitForSeconds(.2f);
        flickerImg.enabled = false;
    }

}
