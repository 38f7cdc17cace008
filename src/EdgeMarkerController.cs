/*
 * Holds the off-screen player markers and their shared tracing range, activating one marker per
 * player and cycling their draw order.
 */
using UnityEngine;

public class EdgeMarkerController : MonoBehaviour {
	public const float TRACE_RANGE = 20.0f;

	[SerializeField]
	private EdgeMarker[] markers = null;

	private static EdgeMarkerController _instance;
	private float nextOrderSwap;

	public static EdgeMarkerController Instance
	{
		get { return _instance; }
	}

	// Use this for initialization
	void Awake() {
		_instance = this;
	}

	void Update()
	{
		if(Time.time > nextOrderSwap)
		{
            // Every 0.5 s the first child moves to the end, so overlapping markers take turns
            // drawing on top.
            transform.GetChild(0).SetAsLastSibling();

            nextOrderSwap = Time.time + 0.5f;
		}
	}

	public void SetUp(NetworkedPlayer player, int index, Color color)
	{
		// A null player or an index past the array leaves the markers untouched.
		if (player == null || index >= markers.Length) 
		{
			return;
		}

		markers[index].gameObject.SetActive(true);
		markers[index].SetUp(player, color);
	}
}
