using UnityEngine;

/// <summary>
/// Health pack pickup. The master client owns it; SetUp registers it with the arena on each client.
/// </summary>
public class HealthPickup : WorldPickup
{
    public static HealthPickup Create()
    {
        if (!PhotonNetwork.isMasterClient) return null;

        // Spawned below the world as a scene object; callers place it with Drop.
        HealthPickup pickup = PhotonNetwork.InstantiateSceneObject("Prefabs/HealthPickup", Vector3.down * 10, Quaternion.identity, 0, new object[0]).GetComponent<HealthPickup>();
        if (pickup != null)
        {
            pickup.photonView.RPC("SetUp", PhotonTargets.All);
            pickup.isHidden = false;
        }
        return pickup;
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (photonView.isMine)
        {
            if (isSetUp)
            {
                photonView.RPC("SetUp", newPlayer);
            }
            else if (ServerSideSettings.CurrentSettings().lootSetupRecovery_onJoin)
            {
                photonView.RPC("SetUp", PhotonTargets.All);
            }
        }
    }

    [PunRPC]
    public void SetUp()
    {
        Arena.Current().RegisterHealthPickup(this);
        isSetUp = true;
    }

    [PunRPC]
    void PickUp(int pickerId)
    {
        // Only the master resolves pickups; a hidden pickup outside a crate is already taken.
        if (!PhotonNetwork.isMasterClient || (isHidden && crateId == NOCRATE)) return;

        PhotonView view = PhotonView.Find(pickerId);
        NetworkedPlayer player;
        if (view != null && NetworkedPlayer.TryGetFromPhotonView(view, out player) && player != null)
        {
            player.photonView.RPC("GiveHealthPickup", PhotonTargets.All, photonView.viewID);
            isHidden = true;
            Uncrate();
        }
    }

    public override void RegisterWithPlayer(NetworkedPlayer player)
    {
        if (player != null && player == NetworkedPlayer.myPlayer)
        {
            player.RegisterHealthPickupForComparison(this);
        }
    }

    public override void DeregisterWithPlayer(NetworkedPlayer player)
    {
        if (player != null && player == NetworkedPlayer.myPlayer)
        {
            player.DeregisterHealthPickupForComparison(this);
        }
    }

    public override void RecoverSetup()
    {
        if (photonView.isMine && !isSetUp)
        {
            photonView.RPC("SetUp", PhotonTargets.All);
        }
    }
}
