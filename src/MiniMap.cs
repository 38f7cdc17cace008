/*
 * Each LateUpdate moves the player marker to the observer and the teammate markers to their
 * players; the wall and safe-zone circles move only when their Update methods are called. Every
 * position goes through the arena's normalized coordinates and is scaled to the map's rect size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD map: the observed player, teammates, the play area wall, the next safe zone and the time
/// left before the wall moves.
/// </summary>
public class MiniMap : MonoBehaviour
{
	[SerializeField]
	private RectTransform map;
	[SerializeField]
	private RectTransform playerMarker;
	[SerializeField]
	private RectTransform[] teammateMarkers;
	[SerializeField]
	private RectTransform safeZone;
	[SerializeField]
	private RectTransform playWall;
	[SerializeField]
	private GameObject timeObject;
	[SerializeField]
	private Text timeText;

	private static MiniMap instance;
	private List<NetworkedPlayer> teammates = new List<NetworkedPlayer>();

	public static MiniMap Instance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	public void SetTeammates(List<NetworkedPlayer> teammates, Color[] colors)
	{
		this.teammates = teammates;
		// Markers past the teammate count are hidden; when colors is shorter than the list, the
		// extra markers keep their previous colour.
		for (int i = 0; i < teammateMarkers.Length; i++)
		{
			teammateMarkers[i].gameObject.SetActive(i < teammates.Count);
			if (i < teammates.Count && i < colors.Length)
			{
				teammateMarkers[i].GetComponent<Image>().color = colors[i];
			}
		}
	}

	public void ShowTime()
	{
		timeObject.SetActive(true);
	}

	public void HideTime()
	{
		timeObject.SetActive(false);
	}

	public void UpdateTime(int minutes, int seconds)
	{
		// Seconds are padded to two digits: 2 minutes and 5 seconds reads "2:05".
		timeText.text = string.Format("{0}:{1:00}", minutes, seconds);
	}

	public void ShowSafeZone()
	{
		safeZone.gameObject.SetActive(true);
	}

	public void HideSafeZone()
	{
		safeZone.gameObject.SetActive(false);
	}

	public void UpdateSafeZone(Vector3 center, float radius)
	{
		Place(safeZone, center, radius);
	}

	public void UpdatePlayWall(Vector3 center, float radius)
	{
		Place(playWall, center, radius);
	}

	void LateUpdate()
	{
		if (NetworkedPlayer.observerTransform != null)
		{
			playerMarker.anchoredPosition = MapPosition(NetworkedPlayer.observerTransform.position);
		}
		// Teammates beyond the marker count get no marker, and a destroyed teammate's marker stays
		// where it was last placed.
		for (int i = 0; i < teammates.Count && i < teammateMarkers.Length; i++)
		{
			if (teammates[i] != null)
			{
				teammateMarkers[i].anchoredPosition = MapPosition(teammates[i].transform.position);
			}
		}
	}

	private Vector2 MapPosition(Vector3 worldPosition)
	{
		// For example, normalized (0.5, 0.25) on a 200 by 200 map gives an anchored position of
		// (100, 50).
		return Vector2.Scale(Arena.Current().WorldPositionToNormalizedPosition(worldPosition), map.rect.size);
	}

	/// <summary>
	/// A circle of the given world radius, scaled by the map's width over the arena's width.
	/// </summary>
	private void Place(RectTransform circle, Vector3 center, float radius)
	{
		Arena arena = Arena.Current();
		// World distance between normalized x 0 and x 1 on the arena.
		float arenaWidth = (arena.NormalizedPositionToWorldPosition(Vector2.right) - arena.NormalizedPositionToWorldPosition(Vector2.zero)).magnitude;
		circle.anchoredPosition = MapPosition(center);
		// Diameter on the map: radius 50 in a 1000-wide arena on a 200-wide map gives 2 * 50 * 200
		// / 1000 = 20.
		circle.sizeDelta = Vector2.one * (2 * radius * map.rect.width / arenaWidth);
	}
}
