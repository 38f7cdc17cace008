using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Map of the arena shown before the match, with a marker where each teammate will spawn.
/// </summary>
public class SpawnSelector : MonoBehaviour
{
	[SerializeField]
	private RectTransform map;
	[SerializeField]
	private Image mainMarker;
	[SerializeField]
	private Image[] markers;

	public static SpawnSelector Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	public void HideMarker(int index)
	{
		if (index < markers.Length)
		{
			markers[index].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The marker sits on the map where the normalized arena position of the world point falls.
	/// </summary>
	public void SetMarker(int index, Vector3 position, Color color, string playerName)
	{
		if (index >= markers.Length)
		{
			return;
		}
		Image marker = markers[index];
		marker.gameObject.SetActive(true);
		marker.color = color;
		marker.GetComponentInChildren<Text>(true).text = playerName;
		marker.rectTransform.anchoredPosition = Vector2.Scale(Arena.Current().WorldPositionToNormalizedPosition(position), map.rect.size);
	}

	public void SetMainMarkerColor(Color color, string playerName)
	{
		mainMarker.color = color;
		mainMarker.GetComponentInChildren<Text>(true).text = playerName;
	}
}
