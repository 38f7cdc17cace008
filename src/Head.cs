using UnityEngine;

// A head of the catalogue, with a normal and a shooting face of which one shows at a time, and
// the skin colour that Body gives its skin parts.
public class Head : BodyPart {

	public bool male;
	public Color skinColor = Color.white;

	[SerializeField] private GameObject normalHead;
	[SerializeField] private GameObject shootingHead;

	// A new head for the catalogue id, or null for an unknown id.
	public static Head Create(string headId) {
		foreach (PrefabFactory.PrefabEntry entry in PrefabFactory.Instance().headEntries) {
			if (entry.id == headId) {
				Head head = Instantiate(Resources.Load<GameObject>("Prefabs/Head")).GetComponent<Head>();
				head.id = entry.id;
				head.male = entry.male;
				head.skinColor = entry.skinColor;
				head.name = entry.id;
				return head;
			}
		}
		return null;
	}

	// Until the player picks a head, the one GameController chose for a new profile.
	public static string SelectedHeadId() {
		return PlayerPrefs.GetString("selectedHead", GameController.defaultHeadId);
	}

	public void ShowNormalHead() {
		normalHead.SetActive(true);
		shootingHead.SetActive(false);
	}

	public void ShowShootingHead() {
		shootingHead.SetActive(true);
		normalHead.SetActive(false);
	}

	public Transform NormalTransform() {
		return normalHead.transform;
	}

	public Transform ShootingTransform() {
		return shootingHead.transform;
	}
}
