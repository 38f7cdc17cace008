/*
 * Pooled laser beam. Show draws every line renderer from start to end at full width, aims and
 * plays the muzzle flash, and schedules the return to the pool, while Update thins the lines each
 * frame.
 */
using UnityEngine;

public class DroneLaser : MonoBehaviour
{
	[SerializeField]
	private LineRenderer[] lineRenderers;
	[SerializeField]
	private float timeToLive;
	[SerializeField]
	private GameObject muzzleFlash;

	/// <summary>
	/// Captured once in Awake, these restore full width on each reuse, because Update shrinks the
	/// renderers.
	/// </summary>
	private float[] defaultWidths;

	void Awake()
	{
		defaultWidths = new float[lineRenderers.Length];
		for (int i = 0; i < lineRenderers.Length; i++)
		{
			defaultWidths[i] = lineRenderers[i].widthMultiplier;
		}
	}

	public void Show(Vector3 startPoint, Vector3 endPoint)
	{
		// Set up pinpoints.
		for (int i = 0; i < lineRenderers.Length; i++)
		{
			lineRenderers[i].positionCount = 2;
			lineRenderers[i].SetPosition(0, startPoint);
			lineRenderers[i].SetPosition(1, endPoint);

			lineRenderers[i].widthMultiplier = defaultWidths[i];
		}

		// Muzzle flash.
		muzzleFlash.transform.position = startPoint;
		// Points the flash along the beam, from start toward end.
		muzzleFlash.transform.rotation = Quaternion.LookRotation(endPoint - startPoint);

		ParticleSystem[] particles = muzzleFlash.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem p in particles)
		{
			p.Play();
		}

		// Die.
		ObjectPoolManager.DestroyPooled(gameObject, timeToLive);
	}

	// Shrinking effect while object on its way to pool.
	void Update()
	{
		for (int i = 0; i < lineRenderers.Length; i++)
		{
			// Width falls by 1 per second; e.g. a width of 0.3 reaches zero after 0.3 s.
			lineRenderers[i].widthMultiplier = Mathf.MoveTowards(lineRenderers[i].widthMultiplier, 0, (1f)*Time.deltaTime);
		}
	}
}
