/*
 * Shows the equipped clothing combo in a UI slot and, beside it, a clothing pickup to compare it
 * with. Populate and SetComparison build their panels the same way: recycle the old models, spawn
 * one prefab per part, hide parts that do not match the local player's sex, centre the visible
 * meshes and scale them to fit between four limit markers, then tint the background by rarity.
 * Populate stores the descriptor that SetComparison reads for the stat arrows, so it should run
 * first. Without it every old stat counts as 0. SelectComparedClothing asks the master client to
 * pick up the pickup being compared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Clothing;

public class ClothingSlot : MonoBehaviour {

	[SerializeField] private RectTransform centerTransform;
	[SerializeField] private RectTransform clothingParentTransform;
	[SerializeField] private RectTransform scalerTransform;
	[SerializeField] private RectTransform leftLimit;
	[SerializeField] private RectTransform rightLimit;
	[SerializeField] private RectTransform bottomLimit;
	[SerializeField] private RectTransform topLimit;
	/// <summary>
	/// Indexed by the rarity enum's integer value. A rarity past the end of this array leaves the
	/// background colour unchanged.
	/// </summary>
	[SerializeField] private Color[] rarityColors;
	[SerializeField] private Image backgroundImage;

	[SerializeField] private RectTransform comparisonCenterTransform;
	[SerializeField] private RectTransform comparisonClothingParentTransform;
	[SerializeField] private RectTransform comparisonScalerTransform;
	[SerializeField] private RectTransform comparisonLeftLimit;
	[SerializeField] private RectTransform comparisonRightLimit;
	[SerializeField] private RectTransform comparisonBottomLimit;
	[SerializeField] private RectTransform comparisonTopLimit;
	[SerializeField] private Image comparisonBackgroundImage;

	/// <summary>
	/// Each stat array must hold exactly three images: better, worse and equal. SetStatVisual
	/// ignores arrays of any other length.
	/// </summary>
	[SerializeField] private Image[] armorStatImages;
	[SerializeField] private Image[] speedStatImages;
	[SerializeField] private Image[] visibilityStatImages;
	[SerializeField] private Image[] capacityStatImages;
	[SerializeField] private Image[] healthStatImages;
	[SerializeField] private Image[] grenadeStatImages;

	/// <summary>
	/// Set to full alpha on each Populate and faded back toward zero in Update.
	/// </summary>
	[SerializeField] private CanvasGroup flash;

	[SerializeField] private Animator radialAnimator;

	/// <summary>
	/// The combo last shown by Populate. Its stats are the baseline for comparison arrows.
	/// </summary>
	private ClothingComboDescriptor currentDescriptor;
	[HideInInspector] public ClothingPickup currentComparisonPickup;

	/// <summary>
	/// Animators on this object and its active children, gathered once in Awake and driven together
	/// by the comparison "Active" flag.
	/// </summary>
	private Animator[] animator;

	private void Awake() {
		animator = GetComponentsInChildren<Animator>();
	}

	public void Populate( ClothingComboDescriptor withDescriptor ) {
		// A null or empty combo leaves the slot exactly as it was.
		if ( withDescriptor == null || withDescriptor.clothingParts.Length == 0 )
			return;

		if ( radialAnimator != null ) {
			// Resets the radial animation only when layer 0 is already in the "RadialFull" state.
			if ( radialAnimator.GetCurrentAnimatorStateInfo( 0 ).IsName("RadialFull") ) {
				radialAnimator.SetTrigger( "Clear" );
			}
		}

		backgroundImage.gameObject.SetActive( true );
		flash.alpha = 1.0f;

		SoundManager.PlaySound2D( GameSound.Gameplay_Equip_Clothing, 1.0f );

		// Old models are recycled before new ones spawn, so the bounds below cover only the new
		// set.
		Clothing[] prevClothing = clothingParentTransform.GetComponentsInChildren<Clothing>();
		foreach ( Clothing cl in prevClothing ) {
			cl.Recycle();
		}

		// Detaching and resetting the scaler clears the scale and rotation from the last call
		// before any new bounds are measured.
		scalerTransform.SetParent( centerTransform.parent );
		scalerTransform.localScale = Vector3.one;
		scalerTransform.position = centerTransform.position;
		scalerTransform.localRotation = Quaternion.identity;

		clothingParentTransform.SetParent( centerTransform.parent );
		clothingParentTransform.localPosition = Vector3.zero;

		// Renderers are collected per part so the combined bounds can be built after the sex
		// filter runs.
		List<MeshRenderer> rends = new List<MeshRenderer>();
		foreach ( ClothingDescriptor cd in withDescriptor.clothingParts ) {
			Clothing newPart = PrefabFactory.Instance().CreateClothingPrefab( cd.id ).GetComponent<Clothing>();
			if ( newPart != null ) {

				newPart.transform.SetParent( clothingParentTransform );
				newPart.transform.localScale = Vector3.one;
				newPart.transform.localRotation = Quaternion.identity;
				newPart.transform.localPosition = Vector3.zero;

				MeshRenderer[] newPartRends = newPart.GetComponentsInChildren<MeshRenderer>();
				foreach ( MeshRenderer mr in newPartRends ) {
					rends.Add( mr );
				}

			}
		}

		// Treated as male unless a local player exists and is female.
		bool male = true;
		if ( NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.IsFemale() ) {
			male = false;
		}

		ClothingPart[] parts = clothingParentTransform.GetComponentsInChildren<ClothingPart>();
		foreach ( ClothingPart cp in parts ) {
			if ( cp.male != male ) {
				cp.gameObject.SetActive( false );
			} else {
				cp.gameObject.SetActive( true );
			}
		}

		//rescaling / positioning.
		Bounds bounds = new Bounds();
		// The first active renderer seeds the bounds, so the default zero-size box at the origin
		// is never merged in. Only the renderer's own activeSelf flag is checked.
		bool boundsEmpty = true;
		foreach ( MeshRenderer r in rends ) {
			if ( !r.gameObject.activeSelf ) {
				continue;
			}
			if ( boundsEmpty ) {
				bounds = r.bounds;
				boundsEmpty = false;
			} else {
				bounds.Encapsulate( r.bounds );
			}
		}
		rends.Clear();

		// Moves the clothing so the centre of its world-space bounds lands on the centre marker.
		Vector3 change = centerTransform.position - bounds.center;
		clothingParentTransform.position = clothingParentTransform.position + change;

		float limitedWidth = rightLimit.position.x - leftLimit.position.x;
		float limitedHeight = topLimit.position.y - bottomLimit.position.y;

		float finalScale = 1.0f;

		// First shrinks to fit the width, then shrinks further if the height still overflows. For
		// example, with an 8x2 bounds box inside a 4x2 area, the scale becomes 0.5 and the height
		// is 1, which fits.
		if ( bounds.size.x > limitedWidth ) {
			finalScale = limitedWidth / bounds.size.x;
		}
		if ( bounds.size.y * finalScale > limitedHeight ) {
			finalScale *= limitedHeight / ( bounds.size.y * finalScale );
		}

		// A scale still at exactly 1 means nothing overflowed, so the model is enlarged instead.
		// For a 1x1 box in a 4x2 area, widening to 4 would make the height 4, so it is rejected.
		// Growing the height to 2 makes the width 2, which fits, so the final scale is 2.
		if ( finalScale == 1.0f ) {
			if ( bounds.size.x < limitedWidth ) {
				if ( bounds.size.y * ( limitedWidth / bounds.size.x ) <= limitedHeight ) {
					finalScale = limitedWidth / bounds.size.x;
				}
			}
			if ( bounds.size.y * finalScale < limitedHeight ) {
				if ( bounds.size.x * finalScale * ( limitedHeight / ( bounds.size.y * finalScale ) ) <= limitedWidth ) {
					finalScale *= limitedHeight / ( bounds.size.y * finalScale );
				}
			}
		}

		// Reparenting while keeping the world position, with the scaler placed on the centre
		// marker, makes the scale grow around the centre and keeps the model centred.
		clothingParentTransform.SetParent( scalerTransform, true );
		scalerTransform.localScale = Vector3.one * finalScale;

		// Backpacks are turned 180 degrees about Y, relative to the identity rotation set above.
		if ( withDescriptor.type == Clothing.Type.BACKPACK ) {
			scalerTransform.localRotation = Quaternion.Euler( 0, 180, 0 );
		}


		if ( (int)withDescriptor.rarity < rarityColors.Length ) {
			backgroundImage.color = rarityColors[(int)withDescriptor.rarity];
		}

		// Moves the spawned models onto the "UI" layer.
		Util.SetLayerRecursively( clothingParentTransform.gameObject, LayerMask.NameToLayer( "UI" ) );
		currentDescriptor = withDescriptor;
	}


	public void SetComparison( ClothingPickup forPickup ) {
		// A null pickup closes the comparison panel. The exit animation plays only if a pickup was
		// shown.
		if ( forPickup == null ) {
			//deselect comparison pickup
			if ( currentComparisonPickup != null ) {
				foreach ( Animator anim in animator ) {
					anim.SetBool( "Active", false );
				}
			}
		} else {

			// An empty descriptor returns before the selected pickup is recorded, so the previous
			// comparison stays.
			if ( forPickup.descriptor == null || forPickup.descriptor.clothingParts.Length == 0 )
				return;

			// The entrance animation fires only when going from no comparison to one. Swapping
			// between pickups just rebuilds the models.
			if ( currentComparisonPickup == null ) {
				//trigger animation for entrance.
				foreach ( Animator anim in animator ) {
					anim.SetBool( "Active", true );
				}
			}

			// Builds the comparison models with the same recycle, spawn, filter, centre and fit
			// steps as Populate, using the comparison transforms.
			Clothing[] prevClothing = comparisonClothingParentTransform.GetComponentsInChildren<Clothing>();
			foreach ( Clothing cl in prevClothing ) {
				cl.Recycle();
			}

			comparisonScalerTransform.SetParent( comparisonCenterTransform.parent );
			comparisonScalerTransform.localScale = Vector3.one;
			comparisonScalerTransform.position = comparisonCenterTransform.position;
			comparisonScalerTransform.localRotation = Quaternion.identity;

			comparisonClothingParentTransform.SetParent( comparisonCenterTransform.parent );
			comparisonClothingParentTransform.localPosition = Vector3.zero;

			List<MeshRenderer> compRends = new List<MeshRenderer>();
			foreach ( ClothingDescriptor cd in forPickup.descriptor.clothingParts ) {
				Clothing newPart = PrefabFactory.Instance().CreateClothingPrefab( cd.id ).GetComponent<Clothing>();
				if ( newPart != null ) {

					newPart.transform.SetParent( comparisonClothingParentTransform );
					newPart.transform.localScale = Vector3.one;
					newPart.transform.localRotation = Quaternion.identity;
					newPart.transform.localPosition = Vector3.zero;

					MeshRenderer[] newPartRends = newPart.GetComponentsInChildren<MeshRenderer>();
					foreach ( MeshRenderer mr in newPartRends ) {
						compRends.Add( mr );
					}

				}
			}

			bool male = true;
			if ( NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.IsFemale() ) {
				male = false;
			}

			ClothingPart[] comparisonParts = comparisonClothingParentTransform.GetComponentsInChildren<ClothingPart>();
			foreach ( ClothingPart cp in comparisonParts ) {
				if ( cp.male != male ) {
					cp.gameObject.SetActive( false );
				} else {
					cp.gameObject.SetActive( true );
				}
			}

			//rescaling / positioning.
			Bounds compBounds = new Bounds();
			bool boundsEmpty = true;
			foreach ( MeshRenderer r in compRends ) {
				if ( !r.gameObject.activeSelf ) {
					continue;
				}
				if ( boundsEmpty ) {
					compBounds = r.bounds;
					boundsEmpty = false;
				} else {
					compBounds.Encapsulate( r.bounds );
				}
			}
			compRends.Clear();

			Vector3 compChange = comparisonCenterTransform.position - compBounds.center;
			comparisonClothingParentTransform.position = comparisonClothingParentTransform.position + compChange;

			float compLimitedWidth = comparisonRightLimit.position.x - comparisonLeftLimit.position.x;
			float compLimitedHeight = comparisonTopLimit.position.y - comparisonBottomLimit.position.y;

			float compFinalScale = 1.0f;

			if ( compBounds.size.x > compLimitedWidth ) {
				compFinalScale = compLimitedWidth / compBounds.size.x;
			}
			if ( compBounds.size.y * compFinalScale > compLimitedHeight ) {
				compFinalScale *= compLimitedHeight / ( compBounds.size.y * compFinalScale );
			}

			if ( compFinalScale == 1.0f ) {
				if ( compBounds.size.x < compLimitedWidth ) {
					if ( compBounds.size.y * ( compLimitedWidth / compBounds.size.x ) <= compLimitedHeight ) {
						compFinalScale = compLimitedWidth / compBounds.size.x;
					}
				}
				if ( compBounds.size.y * compFinalScale < compLimitedHeight ) {
					if ( compBounds.size.x * compFinalScale * ( compLimitedHeight / ( compBounds.size.y * compFinalScale ) ) <= compLimitedWidth ) {
						compFinalScale *= compLimitedHeight / ( compBounds.size.y * compFinalScale );
					}
				}
			}

			comparisonClothingParentTransform.SetParent( comparisonScalerTransform, true );
			comparisonScalerTransform.localScale = Vector3.one * compFinalScale;

			if ( forPickup.descriptor.type == Clothing.Type.BACKPACK ) {
				comparisonScalerTransform.localRotation = Quaternion.Euler( 0, 180, 0 );
			}

			Util.SetLayerRecursively( comparisonClothingParentTransform.gameObject, LayerMask.NameToLayer( "UI" ) );

			if ( (int)forPickup.descriptor.rarity < rarityColors.Length ) {
				comparisonBackgroundImage.color = rarityColors[(int)forPickup.descriptor.rarity];
			}

			// Compares each of the six stats between the pickup and the equipped combo.
			SetStatVisual( armorStatImages, ( currentDescriptor != null ) ? currentDescriptor.armorStat : 0, forPickup.descriptor.armorStat );
			SetStatVisual( speedStatImages, ( currentDescriptor != null ) ? currentDescriptor.speedStat : 0, forPickup.descriptor.speedStat );
			SetStatVisual( visibilityStatImages, ( currentDescriptor != null ) ? currentDescriptor.visibilityStat : 0, forPickup.descriptor.visibilityStat );
			SetStatVisual( capacityStatImages, ( currentDescriptor != null ) ? currentDescriptor.capacityStat : 0, forPickup.descriptor.capacityStat );
			SetStatVisual( healthStatImages, ( currentDescriptor != null ) ? currentDescriptor.healthStat : 0, forPickup.descriptor.healthStat );
			SetStatVisual( grenadeStatImages, ( currentDescriptor != null ) ? currentDescriptor.grenadeStat : 0, forPickup.descriptor.grenadeStat );
		}

		// Also reached with null, which clears the selection.
		currentComparisonPickup = forPickup;

	}

	/// <summary>
	/// Shows one of three images. Index 0 means the new stat is higher, index 1 means lower and
	/// index 2 means equal. For example, an old value of 3 and a new value of 5 enable only index
	/// 0.
	/// </summary>
	private void SetStatVisual( Image[] withImages, float oldStat, float newStat ) {
		if ( withImages.Length != 3 ) {
			return;
		}

		if ( newStat > oldStat ) {
			withImages[0].enabled = true;
			withImages[1].enabled = false;
			withImages[2].enabled = false;
		} else if ( newStat < oldStat ) {
			withImages[0].enabled = false;
			withImages[1].enabled = true;
			withImages[2].enabled = false;
		} else {
			withImages[0].enabled = false;
			withImages[1].enabled = false;
			withImages[2].enabled = true;
		}
	}

	public void SelectComparedClothing( ClothingPickup referencePickup ) {
		// Sends the pickup request only for the pickup currently shown and only when a local
		// player exists. It goes to the master client with the player's view ID.
		if ( currentComparisonPickup != null && currentComparisonPickup == referencePickup && NetworkedPlayer.myPlayer != null ) {
			currentComparisonPickup.photonView.RPC( "PickUp", PhotonTargets.MasterClient, NetworkedPlayer.myPlayer.photonView.viewID );
		}
	}

	private void Update() {
		if ( flash.alpha != 0 ) {
			// Each frame the alpha moves 5×deltaTime of the way to zero, which is about 8% per
			// frame at 60 fps, so the flash fades quickly at first and then slows.
			flash.alpha = Mathf.Lerp( flash.alpha, 0f, 5 * Time.deltaTime );
		}
	}
}
