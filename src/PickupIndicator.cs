/*
 * Shows a countdown made of five bars that empty one after another over showTime seconds, then
 * hides every child renderer. Show resets the timer, refills the bars and enables the renderers.
 * Update shrinks the current bar's x scale and calls Hide when time runs out. progressBars needs
 * at least five entries.
 */
using UnityEngine;

public class PickupIndicator : MonoBehaviour 
{
	[SerializeField] ProgressBarInfo[] progressBars;

	private float timeShown = 0.0f;
	private float showTime = 1.0f;

	[System.Serializable]
	private class ProgressBarInfo
	{
		public GameObject gameObject;
		private Vector3 defaultLocalScale;

		public void SetDefaultLocalScale()
		{
			defaultLocalScale = gameObject.transform.localScale;
		}

		public void Scale(float t)
		{
			Vector3 scale = defaultLocalScale;
			gameObject.transform.localScale = new Vector3(scale.x * t, scale.y, scale.z);
		}
	}


	void Start()
	{
		foreach (ProgressBarInfo pb in progressBars)
		{
			// Stores each bar's starting scale, and Scale multiplies only the x of that stored
			// value.
			pb.SetDefaultLocalScale();
		}

		Hide();
	}

	void Update()
	{
		if (timeShown < showTime)
		{
			float t = timeShown / showTime;

			// The bars take 12.5%, 25%, 25%, 25% and 12.5% of the time. At t = 0.5 bar 2 is
			// active, with scale 1 - (0.5 - 0.375) / 0.25 = 0.5.
			if (t <= 0.125f)
			{
				progressBars[0].Scale(1f - (t / 0.125f));
			}
			else if (t <= 0.375f)
			{
				progressBars[1].Scale(1f - ((t - 0.125f) / 0.25f));
			}
			else if (t <= 0.625f)
			{
				progressBars[2].Scale(1f - ((t - 0.375f) / 0.25f));
			}
			else if (t <= 0.875f)
			{
				progressBars[3].Scale(1f - ((t - 0.625f) / 0.25f));
			}
			else if (t <= 1f)
			{
				progressBars[4].Scale(1f - ((t - 0.875f) / 0.125f));
			}

			timeShown += Time.deltaTime;
			if (timeShown >= showTime)
			{
				Hide();
			}
		}
	}

	public void Show(float t)
	{
		timeShown = 0f;
		showTime = t;

		var renderers = GetComponentsInChildren<Renderer>();

		foreach (Renderer r in renderers)
		{
			r.enabled = true;
		}

		foreach (var pb in progressBars)
		{
			pb.Scale(1f);
		}
	}

	public void Hide()
	{
		var renderers = GetComponentsInChildren<Renderer>();

		foreach (Renderer r in renderers)
		{
			r.enabled = false;
		}
	}
}
