using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class HeadPanel : MonoBehaviour
{
    [SerializeField] private Transform entryParent;
    [SerializeField] private CharacterPanelEntry entryProto;
    [SerializeField] private Button dismissButton;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private Image loadingBar;
    [SerializeField] private GameObject loadingCover;

    private bool populated = false;
    private int totalIndices = 0;

    private Job populateJob = null;
    
    // Called when the object is loaded
    private void Awake()
    {
        // The prototype stays hidden so it never shows as an option; only the clones made from it
        // are switched on.
        entryProto.gameObject.SetActive(false);
    }

    // Called when object enabled
    private void OnEnable() 
    {
        // Only fill when the list is empty, so enabling again never adds a second set of entries.
        if(!populated)
        {
            if(populateJob != null)
            {
                populateJob.Kill();
            }

            populateJob = new Job(this.Populate(), true);
        }
    }

    // Called when object disabled
    private void OnDisable() 
    {
        this.Depopulate();
    }

    // Populate head panel
    IEnumerator Populate()
    {
        // Initial state
        this.loadingCover.SetActive(true);
        this.loadingBar.fillAmount = 0f;

        // The dismiss button stays off until the list is filled and scrolled.
        this.dismissButton.enabled = false;

        // Instantiate headId entries
        PrefabFactory.PrefabEntry[] headEntries = PrefabFactory.Instance().headEntries;
        int selectedIndex = 0;
        this.totalIndices = headEntries.Length;

		for(var i = 0; i < headEntries.Length; i++)
        {            
			var entry = Instantiate(entryProto, entryParent);
            entry.gameObject.SetActive(true);
			entry.Populate(headEntries[i].id, i);

            // Select?
            if(string.Equals(Head.SelectedHeadId(), headEntries[i].id))
            {
                selectedIndex = i;
            }

            // Update loading bar
            this.loadingBar.fillAmount = (float) i / (headEntries.Length - 1);

            // Render every nth iteration
            if(i % 2 == 0)
            {
                // Yielding on every second entry lets the loading bar draw while the list fills.
                yield return new WaitForEndOfFrame();
            }
		}

        // Wait for render
        yield return new WaitForEndOfFrame();

        // Scroll to selected index
        this.ScrollToIndex(selectedIndex);

        // Wait for render
        yield return new WaitForEndOfFrame();

        // Furthermore, reveal & re-enable dismiss button
        this.loadingCover.SetActive(false);
        this.dismissButton.enabled = true;

        // Flag we've been populated for the future
        this.populated = true;
    }

    // Scroll to index in first and second set of entries in the HeadPanel
    // Scrolling should be symmetrical around entries of the same index in 
    // the first and second sets of entries of the HeadPanel
    public void ScrollToIndex(int index)
    {
        // The first two and last two indices pin the scroll to the ends.
        if(index <= 1)
        {
            this.scrollRect.horizontalNormalizedPosition = 0f;
        }
        else if(index >= this.totalIndices - 2)
        {
            this.scrollRect.horizontalNormalizedPosition = 1f;
        }
        else
        {
            // With totalIndices = 10, index 5 gives InverseLerp(2, 7, 5) = 0.6.
            this.scrollRect.horizontalNormalizedPosition = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(2f, totalIndices - 3f, index));
        }

        // Clearing velocity stops leftover inertia from moving the list off the selection.
        this.scrollRect.velocity = Vector2.zero;
    }

    // Depopulate - remove all instantiated headId objects
    public void Depopulate()
    {
        if(this.populated || this.populateJob != null)
        {
            if(this.populateJob != null)
            {
                this.populateJob.Kill();
            }

            this.populateJob = null;

            foreach(Transform t in this.entryParent)
            {
                // The prototype is kept so the list can be filled again later.
                if(t != this.entryProto.transform && t != this.entryParent)
                {
                    Destroy(t.gameObject);
                }
            }
                
            // Resetting the flag makes the next OnEnable fill the list again.
            this.populated = false;
        }
    }

    public float HorizontalNormalizedPosition()
    {
        return this.scrollRect.horizontalNormalizedPosition;
    }
}
