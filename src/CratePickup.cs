/*
 * Crate that the master client creates as a hidden, networked scene object and that holds other
 * world pickups. Its contents list is kept in sync through the AddPickup and RemovePickup RPCs,
 * and the owner replays AddPickup to each player who joins later. Registering or deregistering the
 * crate with the local player passes the call on to every item inside.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CratePickup : WorldPickup {
	[HideInInspector] public List<WorldPickup> contents = new List<WorldPickup>();

	public static CratePickup Create() {
		// Only the master client may create crates. Other clients get null.
		if ( !PhotonNetwork.isMasterClient ) {
			return null;
		}

		// Spawned 10 units below the origin and marked hidden.
		CratePickup c = PhotonNetwork.InstantiateSceneObject( "Prefabs/CratePickup", Vector3.down * 10.0f, Quaternion.identity, 0, new object[0] ).GetComponent<CratePickup>();
		if ( c != null ) {
			c.isHidden = true;
		}
		return c;
	}
	
	private void Start() {
		isSetUp = true;
		Arena.Current().RegisterCratePickup( this );
	}

	public override void OnPhotonPlayerConnected( PhotonPlayer newPlayer ) {
		// Only the view's owner replays the contents to a new player, so each item is announced to
		// that player once.
		if ( photonView.isMine ) {
			foreach ( WorldPickup pickup in contents ) {
				photonView.RPC( "AddPickup", newPlayer, pickup.photonView.viewID );
			}
		}
	}

	[PunRPC]
	public void AddPickup( int photonViewId ) {
		PhotonView view = PhotonView.Find( photonViewId );
		if ( view != null ) {
			WorldPickup newPickup = view.GetComponent<WorldPickup>();
			// Duplicates are ignored. Each added item records this crate's view ID.
			if ( newPickup != null && !contents.Contains( newPickup ) ) {
				contents.Add( newPickup );
				newPickup.crateId = photonView.viewID;
			}
		}
	}

	[PunRPC]
	public void RemovePickup( int photonViewId ) {
		PhotonView view = PhotonView.Find( photonViewId );
		if ( view != null ) {
			WorldPickup removePickup = view.GetComponent<WorldPickup>();
			if ( removePickup != null && contents.Contains( removePickup ) ) {
				// Unregisters the item from the local player before dropping it from the list.
				removePickup.DeregisterWithPlayer( NetworkedPlayer.myPlayer );
				contents.Remove( removePickup );
			}
		}
	}

	public override void RegisterWithPlayer( NetworkedPlayer player ) {
		// Registration passes down only for the local player.
		if ( player != null && player == NetworkedPlayer.myPlayer ) {
			foreach ( WorldPickup wp in contents ) {
				wp.RegisterWithPlayer( player );
			}
		}
	}

	public override void DeregisterWithPlayer( NetworkedPlayer player ) {
		if (player != null && player == NetworkedPlayer.myPlayer) {
			foreach ( WorldPickup wp in contents ) {
				wp.DeregisterWithPlayer( player );
			}
		}
	}

	public void Hide() {
		// Only the master client may set the hidden flag.
		if ( PhotonNetwork.isMasterClient ) {
			isHidden = true;
		}
	}

	public bool HasGun() {
		foreach ( WorldPickup wp in contents ) {
			// Counts only gun pickups whose descriptor exists and has a type other than INVALID.
			if ( wp is GunPickup gun && gun.gunDescriptor != null && gun.gunDescriptor.type != Gun.Type.INVALID ) {
				return true;
			}
		}
		return false;
	}
}
