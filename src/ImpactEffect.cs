using UnityEngine;

/// <summary>
/// Pooled hit effect: plays its particles where they can be seen, then goes back to the pool.
/// </summary>
public class ImpactEffect : MonoBehaviour
{
	[SerializeField]
	private float lifetime = 1f;

	public void Impact(bool render)
	{
		if (render)
		{
			foreach (ParticleSystem part in GetComponentsInChildren<ParticleSystem>())
			{
				part.Play();
			}
		}
		ObjectPoolManager.DestroyPooled(gameObject, lifetime);
	}
}
