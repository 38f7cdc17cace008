/*
 * Shows one character as an entry in a selection panel. Populate creates a head and a matching
 * body, puts the model under bodyModelParent, and turns off its shadows and animators. It also
 * records whether the head is locked and marks the entry selected if its head is the saved
 * selection. OnButtonPressed saves an unlocked choice to PlayerPrefs, refreshes the other menus,
 * then clears the highlight on every entry and selects this one. Select and Deselect switch the
 * highlight and the head pose, and they rely on the index, id and locked state that Populate sets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using System.Collections;

public class CharacterPanelEntry : MonoBehaviour
{
    [SerializeField]
    private Transform bodyModelParent;

    [SerializeField]
    private GameObject lockObject;

    [SerializeField]
    private Text lockText;

    [SerializeField]
    private CharacterPanel characterPanel;

    [SerializeField]
    private GameObject selectedImage;

    [SerializeField]
    private RectTransform scrollRect;

    [SerializeField]
    private GameObject contents;

    [SerializeField]
    private Image mainImage;

    private bool locked = false;
    private string id = string.Empty;
    private int index;

    public void Populate(string headId, int index)
    {
        this.index = index;
        // If the head can't be created, the entry destroys itself so the panel keeps no empty
        // slot.
        Head head = Head.Create(headId);
        if(head == null)
        {
            Destroy(gameObject);
            return;
        }

        // The body matches head.male. If it fails, the head made above is destroyed as well,
        // because nothing parents it yet.
        Body body = Body.Create(head.male);
        if (body == null)
        {
            Destroy(head.gameObject);
            Destroy(gameObject);
            return;
        }
        body.RigHead(head);
        body.transform.SetParent(bodyModelParent);
        body.transform.localPosition = Vector3.zero;
        body.transform.localRotation = Quaternion.Euler(0f, -15f, 0f);
        body.transform.localScale = Vector3.one;
        // This search starts at the entry itself, so it also reaches the body that was just
        // parented under it.
        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mr in meshRenderers)
        {
            mr.receiveShadows = false;
            mr.shadowCastingMode = ShadowCastingMode.Off;
        }
        Util.SetLayerRecursively(body.gameObject, LayerMask.NameToLayer("UI"));

        // The animators are turned off so the model stays in a still pose in the panel.
        Animator[] animators = body.GetComponentsInChildren<Animator>();
        foreach (Animator animator in animators)
        {
            animator.enabled = false;
        }

        if (head.IsUnlocked())
        {
            lockObject.SetActive(false);
            locked = false;
        }
        else
        {
            lockObject.SetActive(true);
            locked = true;
        }

        id = headId;

		// Select sets the shooting head at once, and the coroutine sets it again after the end of
		// the frame.
		if (string.Equals(Head.SelectedHeadId(), headId)) {
            Select();
			StartCoroutine (switchHead (true));
		}
		else {
            Deselect();
        }
    }

	public void OnButtonPressed() {
		// The id stays empty until Populate finishes, so pressing the button before then only
		// plays the error sound.
		if (!locked && !string.IsNullOrEmpty (id)) {
			PlayerPrefs.SetString ("selectedHead", id);
            SoldierStand.Instance().Repopulate();
            SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
			characterPanel.gameObject.SetActive (false);
			CurrencyUI.Instance ().transform.GetChild (0).gameObject.SetActive (true);
            MenuCharacter.Instance().CheckDoTutorial();
            // Every entry in the panel, this one included, is deselected first, so only this entry
            // is highlighted afterwards.
            CharacterPanelEntry[] entries = characterPanel.GetComponentsInChildren<CharacterPanelEntry>();
            foreach (CharacterPanelEntry entry in entries)
            {
                entry.Deselect();
            }
            Select();
		}
        else
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error, 1f);
        }
	}

    public void Select()
    {
        selectedImage.SetActive(true);
        SwitchHead(true);

        // Selecting an entry also scrolls the panel to this entry's position, using the index
        // given to Populate.
        characterPanel.ScrollToIndex(index);
    }

    public void Deselect()
    {
        selectedImage.SetActive(false);
        SwitchHead(false);
    }

    private void SwitchHead(bool shooting)
    {
        Head head = GetComponentInChildren<Head>();
        if(head != null)
        {
            if (shooting)
            {
                head.ShowShootingHead();
            }
            else
            {
                head.ShowNormalHead();
            }
        }
    }

    /// <summary>
    /// This works like SwitchHead but waits for the end of the current frame before it looks up the
    /// head.
    /// </summary>
    private IEnumerator switchHead(bool shooting)
    {
        yield return new WaitForEndOfFrame();

        Head head = GetComponentInChildren<Head>();
        if (head != null)
        {
            if (shooting)
            {
                head.ShowShootingHead();
            }
            else
            {
                head.ShowNormalHead();
            }
        }
    }
}
