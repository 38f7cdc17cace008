using System;
using UnityEngine;

// The soldier shown in the menus, wearing the selected head and clothing; Repopulate dresses it
// again after a choice changes.
public class SoldierStand : MonoBehaviour {

	private static SoldierStand instance;

	private Body body;

	public static SoldierStand Instance() {
		return instance;
	}

	void Awake() {
		instance = this;
	}

	void Start() {
		Repopulate();
	}

	public void Repopulate() {
		if (body != null) {
			Destroy(body.gameObject);
		}
		Head head = Head.Create(Head.SelectedHeadId());
		body = Body.Create(head.male);
		body.transform.SetParent(transform, false);
		body.RigHead(head);
		foreach (Clothing.Type type in Enum.GetValues(typeof(Clothing.Type))) {
			GameObject clothing = PrefabFactory.Instance().CreateClothingPrefab(Clothing.SelectedClothingId(type));
			if (clothing != null) {
				body.RigClothing(clothing.GetComponent<Clothing>(), true, false);
			}
		}
	}
}
