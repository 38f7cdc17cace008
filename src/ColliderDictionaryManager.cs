/*
 * Maps colliders to scene objects, with a separate table for each registered type, so a hit
 * collider can be turned into the component behind it. Entries are cleared when the scene named
 * "Empty" loads, together with Arena's own collider dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ColliderDictionaryManager : MonoBehaviour {

	private static ColliderDictionaryManager instance;

	/// <summary>
	/// Outer keys are the generic type argument used at registration, not the object's runtime
	/// type. An object registered as a base type is therefore not found by TryGet with a derived
	/// type.
	/// </summary>
	private Dictionary<Type, Dictionary<Collider, UnityEngine.Object>> dict = new Dictionary<Type, Dictionary<Collider, UnityEngine.Object>>();

	public static ColliderDictionaryManager Instance {
		get {
			if (instance == null) {
				// Found lazily on first access and cached. The result is null if no instance
				// exists in the scene.
				instance = GameObject.FindObjectOfType<ColliderDictionaryManager>();
			}

			return instance;
		}
	}

	public void Register<T>( Collider col, T obj ) where T : UnityEngine.Object {
		if ( col == null || obj == null ){
			return;
		}

		Type t = typeof( T );
		if ( !dict.ContainsKey( t ) ) {
			dict.Add( t, new Dictionary<Collider, UnityEngine.Object>() );
		}
		Dictionary<Collider, UnityEngine.Object> registered = dict[t];

		// The first registration for a collider wins. Later ones for the same type are ignored
		// rather than replacing it.
		if ( !registered.ContainsKey( col ) ) {
			registered.Add( col, obj );
		} else {
			return;
		}
	}

	public void Deregister<T>( Collider col ) {
		if ( col == null ) {
			return;
		}

		Type t = typeof( T );
		if ( !dict.ContainsKey( t ) ) {
			return;
		}

		Dictionary<Collider, UnityEngine.Object> registered = dict[t];
		if ( !registered.ContainsKey( col ) ) {
			return;
		}
		registered.Remove( col );
	}

	public bool TryGet<T>( Collider col, out T obj ) where T : UnityEngine.Object{
		Type t = typeof( T );
		obj = null;

		if ( !dict.ContainsKey( t ) ) {
			return false;
		}

		Dictionary<Collider, UnityEngine.Object> registered = dict[t];
		if ( !registered.ContainsKey( col ) ) {
			return false;
		}

		UnityEngine.Object potential = registered[col];
		// This type test guards the cast. The false path covers a stored object that does not
		// match the requested type.
		if ( potential is T ) {
			obj = potential as T;
			return true;
		}

		return false;
	}

	public void Purge() {
		foreach ( Type t in dict.Keys ) {
			dict[t].Clear();
		}
		dict.Clear();
	}


	private void OnEnable() {
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}

	private void OnDisable() {
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}

	private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode) {
		// Only the scene named "Empty" triggers the purge.
		if ( string.Equals( scene.name, "Empty" ) ) {
			Purge();
			Arena.PurgeColliderDictionaries();
		}
	}
}
