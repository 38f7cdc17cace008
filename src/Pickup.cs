/*
 * Spinning networked pickup that is claimed through the master client. A player whose view is
 * local sends RequestUse to the master when touching it. The master accepts only the first
 * request. It then applies the pickup type on the player's view for everyone, destroys this pickup
 * everywhere and asks the arena to spawn a replacement.
 */
using UnityEngine;

public class Pickup : Photon.MonoBehaviour
{
	public string prefabPath;
	[SerializeField] private PickupType pickupType;
	[SerializeField] private GameObject spawnEffect;

	private bool used;

	private void OnTriggerEnter(Collider c)
	{
		NetworkedPlayer p;
		if (ColliderDictionaryManager.Instance.TryGet(c, out p) && p != null
			&& p.photonView.isMine)
		{
			photonView.RPC("RequestUse", PhotonTargets.MasterClient, p.photonView.viewID);
			// Flushes the queued RPC now instead of waiting for the next send.
			PhotonNetwork.SendOutgoingCommands();
		}
	}

	void Start()
	{
		if (spawnEffect != null)
		{
			Instantiate(spawnEffect, transform.position, transform.rotation);
		}
	}

	void Update()
	{
		transform.Rotate(Vector3.up, 90f * Time.deltaTime);
	}

	[PunRPC]
	private void Destroy()
	{
		if(photonView.isMine)
		{
			PhotonNetwork.Destroy(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	[PunRPC]
	private void RequestUse(int playerId)
	{
		// The used flag makes the master ignore every request after the first, so two players
		// touching it together yield one pickup.
		if (used || !PhotonNetwork.isMasterClient)
		{
			return;
		}

		PhotonView p = PhotonView.Find(playerId);
		if (p != null)
		{
			p.RPC("ApplyPickup", PhotonTargets.All, (int)pickupType);

			// Destroy self
			photonView.RPC("Destroy", PhotonTargets.AllBuffered);
			used = true;

			// Spawn new
			Arena.Current().photonView.RPC("SpawnNewPickup", PhotonTargets.All);

			PhotonNetwork.SendOutgoingCommands();
		}
	}

	public static void KillAllPickups()
	{
		Pickup[] pickupObjects = FindObjectsOfType<Pickup>();

		foreach (Pickup p in pickupObjects)
		{
			if (p.photonView.isMine)
			{
				p.photonView.RPC("Destroy", PhotonTargets.All);
			}
		}
	}
}
