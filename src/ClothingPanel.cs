/*
 * Fills a scroll list with one entry per starter clothing item of clothingType, using a coroutine
 * Job that starts on enable and spreads the work over several frames. While it runs, a loading
 * cover and fill bar are shown and the dismiss button is disabled. After the entries are built,
 * the list scrolls to the top and the entry matching the saved selection is selected. Disabling
 * the panel destroys the built entries and clears populated, so each enable rebuilds the list.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class ClothingPanel : MonoBehaviour {

    [SerializeField]
    public Clothing.Type clothingType;
    [SerializeField]
    private Transform entryParent;
    [SerializeField]
    private ClothingPanelEntry entryProto;
    [SerializeField]
    private Button dismissButton;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private Image loadingBar;
    [SerializeField]
    private GameObject loadingCover;
    [SerializeField]
    private Transform removeButton;

    private Job populateJob;
    private bool populated = false;
    private int totalIndices;

    void Awake() {
        // The prototype stays inactive and is only cloned, and each clone is activated on its own.
        entryProto.gameObject.SetActive(false);
    }

    public void OnEnable() {
        if(!populated) {
            // This kills any earlier unfinished job so that two coroutines never add entries to
            // the same parent.
            if(populateJob != null) {
                populateJob.Kill();
            }
            populateJob = new Job(Populate(), true);
        }
    }

    public void OnDisable() {
        Depopulate();
    }

    private IEnumerator Populate() {
        loadingCover.SetActive(true);
        loadingBar.fillAmount = 0f;
        dismissButton.enabled = false;
        PrefabFactory.PrefabEntry[] clothingEntries = PrefabFactory.Instance().StarterClothingEntries(clothingType);
        if(clothingEntries != null && clothingEntries.Length > 0) {
            totalIndices = clothingEntries.Length;
            for(int i = 0; i < clothingEntries.Length; i++) {
                ClothingPanelEntry entry = Instantiate<ClothingPanelEntry>(entryProto, entryParent);
                entry.gameObject.SetActive(true);
                entry.Populate(clothingEntries[i].id, i);
                // With 5 entries, i=2 gives 2/4=0.5 and the last entry gives 1. A single entry is
                // set straight to 1, which avoids dividing by zero.
                loadingBar.fillAmount = clothingEntries.Length > 1 ? (float) i / (clothingEntries.Length - 1) : 1f;
                // Yielding only on even indices builds about two entries per frame.
                if(i % 2 == 0) {
                    yield return new WaitForEndOfFrame();
                }
            }
            yield return new WaitForEndOfFrame();
            ScrollToIndex(0);
            yield return new WaitForEndOfFrame();
        }
        string selectedId = Clothing.SelectedClothingId(clothingType);
        if(selectedId != null && selectedId.Length > 0) {
            // Without arguments this returns only active components, so the inactive prototype is
            // skipped, and only the first entry whose id matches is selected.
            foreach(ClothingPanelEntry entry in entryParent.GetComponentsInChildren<ClothingPanelEntry>()) {
                if(string.Equals(selectedId, entry.id)) {
                    entry.Select();
                    break;
                }
            }
        }
        loadingCover.SetActive(false);
        dismissButton.enabled = true;
        populated = true;
    }

    public void ScrollToIndex(int index) {
        // Entries are laid out in rows of three. With 12 entries, index 5 becomes 6, so row 2 and
        // totalRows 4. Since 2 is below 12/3, the position is Lerp(0.75, 0.25, InverseLerp(1, 2,
        // 2)) = 0.25. Index 0 maps to row 0, which is the top.
        index++;
        int row = index / 3;
        int totalRows = Mathf.CeilToInt(totalIndices / 3f);
        if(row <= 0) {
            scrollRect.verticalNormalizedPosition = 1f;
        }
        else if(row >= totalIndices / 3) {
            scrollRect.verticalNormalizedPosition = 0f;
        }
        else {
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(1- 1f / totalRows, 1f / totalRows, Mathf.InverseLerp(1, totalRows -2, row));
        }
        // Zeroing the velocity stops leftover scroll inertia from moving the list away from the
        // position just set.
        scrollRect.velocity = Vector2.zero;
    }

    public void Depopulate() {
        // This also runs when a job is still in progress, so a half-built list is cleaned up too.
        if(populated || populateJob != null) {
            if(populateJob != null) {
                populateJob.Kill();
            }
            populateJob = null;
            foreach(Transform child in entryParent) {
                // The prototype and the remove button are kept, and every other child is
                // destroyed.
                if(child != entryProto.transform && child != entryParent && child != removeButton) {
                    Destroy(child.gameObject);
                }
            }
            populated = false;
        }
    }

    public float HorizontalNormalizedPosition() {
        return scrollRect.horizontalNormalizedPosition;
    }

    public void RemoveClothing() {
        Clothing.DeselectClothing(clothingType);
        SoundManager.PlaySound2D(GameSound.Menu_Remove_Clothing, 1);
        SoldierStand.Instance().Repopulate();
        CurrencyUI.Instance().transform.GetChild(0).gameObject.SetActive(true);
        MenuCharacter.Instance().CheckDoTutorial();
        foreach(ClothingPanelEntry entry in GetComponentsInChildren<ClothingPanelEntry>()) {
            entry.Deselect();
        }
        // Hiding the panel triggers OnDisable, which destroys the entries.
        gameObject.SetActive(false);
    }
}
