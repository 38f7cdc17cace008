/*
 * Places a pickup visual at a given pose and stores the player it targets. It switches between an
 * XP look and a health look: each Show method turns one optional visual on and the other off,
 * skipping any that is unassigned.
 */
using UnityEngine;

public class PickupXpMagnet : MonoBehaviour {
	[SerializeField] private GameObject xpVisual;
	[SerializeField] private GameObject healthVisual;
	[SerializeField] private bool isCoin;

	private NetworkedPlayer targetPlayer;

	private float dist;

	public void Go(Vector3 position, Quaternion rotation, NetworkedPlayer target)
	{
		transform.position = position;
		transform.rotation = rotation;
		targetPlayer = target;
	}

	public void ShowXp()
	{
		if (xpVisual != null)
		{
			xpVisual.SetActive(true);
		}

		if (healthVisual != null)
		{
			healthVisual.SetActive(false);
		}
	}

	public void ShowHealth()
	{
		if (xpVisual != null)
		{
			xpVisual.SetActive(false);
		}

		if (healthVisual != null)
		{
			healthVisual.SetActive(true);
		}
	}

	private void Start()
	{
	}

	private void Update () 
	{
	}
}
