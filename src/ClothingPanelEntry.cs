/*
 * Shows one clothing item in a scrolling selection panel as a live 3D preview with its rarity
 * colour and lock state, and reacts when the entry is tapped. Populate reads the item's data from
 * a temporary factory prefab and instantiates its world model as the preview. It centres that
 * model on centerTransform by its mesh bounds, scales and rotates it through scalerTransform, sets
 * the lock badges and colours, then recycles the prefab. Update hides the entry's visuals while it
 * sits far from the middle of the scroll view. OnButtonPressed equips or removes the item when it
 * is unlocked, otherwise starts the matching unlock action. Unlock reuses the id and index stored
 * by Populate, so it only works after Populate has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ClothingPanelEntry : MonoBehaviour {

	[SerializeField]
	private GameObject lockObject;
    [SerializeField]
    private Text lockText;

	[SerializeField]
	private ClothingPanel clothingPanel;

    [SerializeField]
	private GameObject selectedImage;

	[SerializeField]
	private float scalingFactor = 1f;

	[SerializeField]
	private RectTransform scrollRect;

	[SerializeField]
	private GameObject contents;

	[SerializeField]
	private Image mainImage;

	[SerializeField]
	private RectTransform centerTransform;

	[SerializeField]
	private RectTransform clothingParentTransform;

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

    [SerializeField]
    private Vector3 itemRotation;

    [SerializeField]
    private Image rarityBackground;

    [SerializeField]
    private Image rarityForeground;

    [SerializeField]
    Color[] rarityColors;

    [SerializeField]
    private GameObject locked_facebook;

    [SerializeField]
    private GameObject locked_twitter;

    [SerializeField]
    private GameObject locked_rate;

    [SerializeField]
    private GameObject locked_youtube;

    [SerializeField]
    private GameObject locked_share;

    [SerializeField]
    private GameObject border;

    /// <summary>
    /// Looked up lazily in Populate from a child of lockObject named "LockIcon"; stays null if no
    /// such child exists, and every use checks for null.
    /// </summary>
    private Image lockIconImage = null;
        

    private Clothing.UnlockType unlockType;

    public string id = string.Empty;
	private Clothing.Type type;
    private bool locked = false;
	private int index;

	/// <summary>
	/// World y at which visibility was last evaluated; Update compares against it to skip work
	/// while the list is still.
	/// </summary>
	private float lastY;
	private bool shouldShow;

	/// <summary>
	/// Visibility is recomputed only after the entry has moved more than 0.1 world units vertically
	/// since the last check.
	/// </summary>
	void Update () {

	    if (Mathf.Abs (lastY - transform.position.y) > 0.1f) {

	        // The entry's position in scrollRect's local space counts as visible within 70% of the
	        // rect height either side of its pivot; for a height of 400 the entry shows while the
	        // local y is between -280 and 280.
	        shouldShow = Mathf.Abs (scrollRect.InverseTransformPoint (transform.position).y) <= scrollRect.rect.height * 0.7f;
	        // Comparing against contents.activeSelf means the four objects are toggled only when
	        // visibility actually flips.
	        if (shouldShow != contents.activeSelf) {
	            contents.SetActive (shouldShow);
	            mainImage.enabled = shouldShow;
	            centerTransform.gameObject.SetActive (shouldShow);
                border.SetActive(shouldShow);
	        }

	        lastY = transform.position.y;
	    }
	}

	public void Populate(string clothingId, int index) {

        // The search runs once, and again on later calls while nothing is found; the first
        // transform named "LockIcon" wins.
        if (lockIconImage == null)
        {
            Transform[] children = lockObject.GetComponentsInChildren<Transform>();
            foreach(Transform t in children)
            {
                if(string.Equals(t.name, "LockIcon"))
                {
                    lockIconImage = t.GetComponent<Image>();
                    break;
                }
            }
        }

        this.index = index;
		// The prefab serves only as a source of Clothing data; if it cannot be created or lacks a
		// world model, the whole entry destroys itself instead of showing an empty slot.
		GameObject cPrefab = PrefabFactory.Instance().CreateClothingPrefab (clothingId);
		if (cPrefab == null) {
			Destroy (gameObject);
			return;
		}
		Clothing clothing = cPrefab.GetComponent<Clothing> ();
		if (clothing == null || clothing.worldModel == null) {
			ObjectPoolManager.DestroyPooled (cPrefab);
            Destroy (gameObject);
			return;
		}

		// A separate copy becomes the preview, so it survives the clothing.Recycle() call at the
		// end of this method.
		GameObject model = Instantiate (clothing.worldModel);

		// The scaler is reset to identity under centerTransform so the bounds below are measured
		// unscaled and unrotated; scalingFactor and itemRotation are applied only after the model
		// is centred.
		scalerTransform.SetParent (centerTransform);
		scalerTransform.localScale = Vector3.one;
		scalerTransform.localPosition = Vector3.zero;
		scalerTransform.localRotation = Quaternion.identity;

        clothingParentTransform.SetParent(centerTransform.parent);
        clothingParentTransform.localPosition = Vector3.zero;

		model.transform.SetParent (clothingParentTransform);
		model.transform.localPosition = Vector3.zero;
		model.transform.localRotation = Quaternion.identity;
		model.transform.localScale = Vector3.one;

		// Only renderers on active objects count. With none, the bounds keep their default zero
		// centre and the correction equals centerTransform.position.
		Bounds combinedBounds = new Bounds ();
		bool firstFound = true;
		MeshRenderer[] renderers = model.GetComponentsInChildren<MeshRenderer> ();
		foreach (MeshRenderer r in renderers) {
            if(!r.gameObject.activeSelf)
            {
                continue;
            }
			if (firstFound) {
				combinedBounds = r.bounds;
				firstFound = false;
			} else {
				combinedBounds.Encapsulate (r.bounds);
			}
		}

		// Moves the model so its visual centre lands on centerTransform; a bounds centre at (2, 5,
		// 0) with the centre point at (0, 4, 0) gives a correction of (-2, -1, 0).
		Vector3 correction = centerTransform.position - combinedBounds.center;
		clothingParentTransform.position += correction;

		// Keeping world position while reparenting preserves the correction, and because the
		// scaler sits at centerTransform, the later scaling and rotation pivot around the model's
		// centre.
		clothingParentTransform.SetParent (scalerTransform, true);

		scalerTransform.localScale = Vector3.one * scalingFactor;

		// Covers every renderer under the entry, not just the new model.
		foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer> ()) {
			m.receiveShadows = false;
			m.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}

		Util.SetLayerRecursively (model.gameObject, LayerMask.NameToLayer ("UI"));

        if(clothing.IsUnlocked())
        {
            lockObject.SetActive (false);
            locked = false;
        }
        else
        {
            lockObject.SetActive (true);
            locked = true;
            // Every badge is hidden first so that at most one is shown below, based on unlockType;
            // any type without its own case, LOOTBOX included, shows the generic lock icon
            // instead.
            if(locked_facebook!=null)
            {
                locked_facebook.SetActive(false);
            }
            if(locked_rate != null)
            {
                locked_rate.SetActive(false);
            }
            if(locked_share != null)
            {
                locked_share.SetActive(false);
            }
            if(locked_twitter != null)
            {
                locked_twitter.SetActive(false);
            }
            if(locked_youtube != null)
            {
                locked_youtube.SetActive(false);
            }
            if(lockIconImage!=null)
            {
                lockIconImage.gameObject.SetActive(false);
            }
            switch(clothing.unlockType)
            {
                case Clothing.UnlockType.FACEBOOK_LIKE:
                {
                    if(locked_facebook!=null)
                    {
                        locked_facebook.SetActive(true);
                    }
                    break;
                }
                case Clothing.UnlockType.TWITTER_FOLLOW:
                {
                    if(locked_twitter!=null)
                    {
                        locked_twitter.SetActive(true);
                    }
                    break;
                }
                case Clothing.UnlockType.RATE_US:
                {
                    if(locked_rate!=null)
                    {
                        locked_rate.SetActive(true);
                    }
                    break;
                }
                case Clothing.UnlockType.YOUTUBE_SUBSCRIBE:
                {
                    if(locked_youtube!=null)
                    {
                        locked_youtube.SetActive(true);
                    }
                    break;
                }
                case Clothing.UnlockType.SHARE_SOCIAL:
                {
                    if(locked_share!=null)
                    {
                        locked_share.SetActive(true);
                    }
                    break;
                }
                default:
                {
                    if(lockIconImage!=null)
                    {
                        lockIconImage.gameObject.SetActive(true);
                    }
                    break;
                }
            }
        }

		id = clothingId;
		type = clothing.type;
        unlockType = clothing.unlockType;

        // The entry starts unhighlighted; Select is only called from OnButtonPressed in this
        // class.
        Deselect ();

        // Rarity is used as an index into rarityColors; a value beyond the array leaves the
        // current colours unchanged.
        if ((int)clothing.rarity < rarityColors.Length)
        {
            rarityBackground.color = rarityColors[(int)clothing.rarity];
            rarityForeground.color = rarityColors[(int)clothing.rarity];
        }

        // Every non-LOOTBOX item overrides the rarity colour with the fixed tint (255, 224, 178),
        // so rarity colours only remain on lootbox items.
        if(unlockType != Clothing.UnlockType.LOOTBOX)
        {
            rarityBackground.color = new Color32(255, 224, 178, 255);
            rarityForeground.color = new Color32(255, 224, 178, 255);
        }

		scalerTransform.localRotation = Quaternion.Euler (itemRotation);

		// Returns the data prefab; the preview instance made from worldModel stays parented to
		// this entry.
		clothing.Recycle ();
	}

	/// <summary>
	/// An unlocked entry with an id toggles equipping: it deselects if it is already the selected
	/// item of its type, otherwise selects it. Then it refreshes the stand, closes the panel and
	/// clears every entry's highlight before re-highlighting itself only on a new selection. A
	/// locked non-LOOTBOX entry passes itself to the social unlock handler for its type. A locked
	/// LOOTBOX entry plays an error sound and blinks the lock icon.
	/// </summary>
	public void OnButtonPressed() {
        if (!locked && !string.IsNullOrEmpty(id))
        {
            bool deselect = string.Equals(Clothing.SelectedClothingId(type), id);
            if (deselect)
            {
                Clothing.DeselectClothing(type);
                SoundManager.PlaySound2D(GameSound.Menu_Remove_Clothing);
            }
            else
            {
                Clothing.SelectClothing(type, id);
                SoundManager.PlaySound2D(GameSound.Gameplay_Equip_Clothing);
            }

            SoldierStand.Instance().Repopulate();

            clothingPanel.gameObject.SetActive(false);

            CurrencyUI.Instance().transform.GetChild(0).gameObject.SetActive(true);

            MenuCharacter.Instance().CheckDoTutorial();

            // Clearing all highlights before Select leaves at most one highlighted entry in the
            // panel.
            ClothingPanelEntry[] entries = clothingPanel.GetComponentsInChildren<ClothingPanelEntry>();
            foreach (ClothingPanelEntry p in entries)
            {
                p.Deselect();
            }

            if (!deselect)
            {
                Select();
            }
        }
        else if (unlockType != Clothing.UnlockType.LOOTBOX)
        {
            if(unlockType == Clothing.UnlockType.FACEBOOK_LIKE)
            {
                SocialPrize.Instance().OpenFacebook(this);
            }
            else if(unlockType == Clothing.UnlockType.TWITTER_FOLLOW)
            {
                SocialPrize.Instance().OpenTwitter(this);
            }
            else if(unlockType == Clothing.UnlockType.YOUTUBE_SUBSCRIBE)
            {
                SocialPrize.Instance().OpenYoutube(this);
            }
            else if(unlockType == Clothing.UnlockType.RATE_US)
            {
                SocialPrize.Instance().OpenRateUs(this);
            }
            else if(unlockType == Clothing.UnlockType.SHARE_SOCIAL)
            {
                ShareSnapshot.Instance().Share(this);
            }
        }
        else
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error);
            StartCoroutine(BlinkLockIcon());
        }
	}

    /// <summary>
    /// Tints the lock icon pinkish red for 0.1 seconds, then sets it to white rather than restoring
    /// its previous colour; does nothing when no icon was found.
    /// </summary>
    IEnumerator BlinkLockIcon()
    {
        if(lockIconImage!=null)
        {
            lockIconImage.color = new Color32(255, 150, 150, 255);
            yield return new WaitForSeconds(0.1f);
            lockIconImage.color = Color.white;
        }
    }
	public void Select() {
		selectedImage.SetActive (true);

		// Uses the index stored by Populate.
		clothingPanel.ScrollToIndex (index);
	}

	public void Deselect() {
		selectedImage.SetActive (false);
	}

    /// <summary>
    /// Repopulate refreshes the lock visuals, and it instantiates another preview model into the
    /// same parent, so the old one is destroyed first.
    /// </summary>
    public void Unlock()
    {
        // Runs before Populate, which reads clothing.IsUnlocked() to choose between the lock
        // visuals and the unlocked state.
        Clothing.UnlockId(id);
        foreach (Transform oldModel in clothingParentTransform)
            Destroy(oldModel.gameObject);
        Populate(id, index);
    }
}
