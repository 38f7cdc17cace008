/*
 * Fills a horizontal scroll list with one entry per head prefab over several frames, then empties
 * it. Enabling starts the fill unless one has finished. Disabling calls Depopulate, which kills
 * any running fill and destroys the clones. While filling, a cover shows, the bar advances and the
 * dismiss button is off. At the end, the list scrolls to the selected head.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CharacterPanel : MonoBehaviour
{
	[SerializeField] private Transform			entryParent;
	[SerializeField] private CharacterPanelEntry	entryProto;

	[SerializeField]
	private Button dismissButton;

	[SerializeField] private ScrollRect	scrollRect;
	[SerializeField] private Image		loadingBar;
	[SerializeField] private GameObject	loadingCover;

	private bool	populated;
	private int		totalIndices;

	private Job		populateJob;

	private void Awake()
	{
		// The prototype stays inactive and is only cloned.
		entryProto.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		if(!populated)
		{
			if(populateJob != null)
			{
				// A fill cut short by disabling is killed by Depopulate; any job still set is
				// killed here before restarting.
				populateJob.Kill();
			}

			populateJob	= new Job( Populate(), true );
		}
	}

	private void OnDisable()
	{
		Depopulate();
	}

	private IEnumerator Populate()
	{
		loadingCover.SetActive(true);
		loadingBar.fillAmount		= 0.0f;
		dismissButton.enabled		= false;

		PrefabFactory.PrefabEntry[]	headEntries = PrefabFactory.Instance().headEntries;
		int 						selectedIndex	= 0;

		totalIndices = headEntries.Length;

		for(int i = 0; i < headEntries.Length; i++)
		{
			CharacterPanelEntry entry = Instantiate(entryProto, entryParent);
			entry.gameObject.SetActive(true);

			entry.Populate( headEntries[i].id, i );

			if ( string.Equals( Head.SelectedHeadId(), headEntries[ i ].id ) )
			{
				selectedIndex = i;
			}

			// For example, with 5 heads, entry 2 gives 2/4 = 0.5.
			loadingBar.fillAmount		= (float)i/(headEntries.Length - 1.0f);

			// Yields after entries 0, 2, 4 and so on, so about two entries are built per frame.
			if ( 0 == (i % 2) )
				yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		
		ScrollToIndex( selectedIndex );
		
		yield return new WaitForEndOfFrame();

		loadingCover.SetActive(false);
		dismissButton.enabled	 = true;

		// A fill killed midway leaves this false, so the next OnEnable rebuilds the list.
		populated = true;
	}

	public void ScrollToIndex( int index )
	{
		// The first two and the last two indices pin the view to an end. For example, with 10
		// entries, index 5 gives InverseLerp(2, 7, 5) = 0.6.
		if ( index <= 1 )
		{
			this.scrollRect.horizontalNormalizedPosition = 0.0f;
		}
		else if ( index >= totalIndices - 2 )
		{
			this.scrollRect.horizontalNormalizedPosition = 1.0f;
		}
		else
		{
			this.scrollRect.horizontalNormalizedPosition = Mathf.Lerp( 0, 1.0f, Mathf.InverseLerp(2,totalIndices - 3, index ) );
		}
		
		this.scrollRect.velocity = Vector2.zero;
	}

	public void Depopulate()
	{
		if ( populated || populateJob != null )
		{
			if( populateJob != null )
			{
				populateJob.Kill();
			}

			populateJob	= null;

			foreach ( Transform child in entryParent )
			{
				// Keeps the prototype if it shares the parent, so later fills can still clone it.
				if ( child != entryProto.transform && child != entryParent )
				{
					Destroy( child.gameObject );
				}
			}

			populated = false;
		}
	}

	public float HorizontalNormalizedPosition()
	{
		return scrollRect.horizontalNormalizedPosition;
	}
}
