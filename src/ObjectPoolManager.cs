using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One ObjectPool per prefab, kept across scene loads; every pooled instance remembers its pool.
/// </summary>
public class ObjectPoolManager : MonoBehaviour
{
	private static ObjectPoolManager instance;
	private Dictionary<GameObject, ObjectPool> pools = new Dictionary<GameObject, ObjectPool>();
	private Dictionary<GameObject, ObjectPool> owners = new Dictionary<GameObject, ObjectPool>();

	public static ObjectPoolManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("ObjectPoolManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<ObjectPoolManager>();
			}
			return instance;
		}
	}

	public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		ObjectPoolManager manager = Instance;
		ObjectPool pool;
		if (!manager.pools.TryGetValue(prefab, out pool))
		{
			pool = new GameObject(prefab.name + " pool").AddComponent<ObjectPool>();
			pool.transform.SetParent(manager.transform);
			pool.Prefab = prefab;
			manager.pools.Add(prefab, pool);
		}
		GameObject go = pool.Instantiate(position, rotation);
		manager.owners[go] = pool;
		return go;
	}

	/// <summary>
	/// An object that no pool made is destroyed instead.
	/// </summary>
	public static void DestroyPooled(GameObject go)
	{
		ObjectPool pool;
		if (Instance.owners.TryGetValue(go, out pool) && pool != null)
		{
			pool.Recycle(go);
		}
		else
		{
			Destroy(go);
		}
	}

	public static void DestroyPooled(GameObject go, float delay)
	{
		Instance.StartCoroutine(Instance.WaitThenDestroyPooled(go, delay));
	}

	private IEnumerator WaitThenDestroyPooled(GameObject go, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (go != null)
		{
			DestroyPooled(go);
		}
	}

	/// <summary>
	/// Drops every pool and what it holds, for a fresh start after a match.
	/// </summary>
	public void Purge()
	{
		StopAllCoroutines();
		foreach (ObjectPool pool in pools.Values)
		{
			Destroy(pool.gameObject);
		}
		pools.Clear();
		owners.Clear();
	}
}
