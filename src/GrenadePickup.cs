using UnityEngine;

/// <summary>
/// Grenade pickup. Its lifecycle is owned by the master client and mirrored to others through the
/// SetUp RPC.
/// </summary>
public class GrenadePickup : WorldPickup
{
    public static GrenadePickup Create()
    {
        // Only master client can directly manipulate the loot.
        // Other clients request loot
        if (!PhotonNetwork.isMasterClient) return null;

        // Spawned at 10 units below the origin.
        GrenadePickup pickup = PhotonNetwork.InstantiateSceneObject(
            "Prefabs/GrenadePickup",
            Vector3.down * 10,
            Quaternion.identity,
            0,
            new System.Object [0])
            .GetComponent<GrenadePickup>();

        if (pickup != null)
        {
            pickup.photonView.RPC(
                "SetUp",
                PhotonTargets.All);
            pickup.isHidden = false;
        }

        return pickup;
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (photonView.isMine) // master client looks after world objects
        {
            // Late joiners get SetUp only if it has already run; otherwise setup can be retried
            // for everyone when the server settings allow it.
            if (isSetUp)
            {
                photonView.RPC(
                    "SetUp",
                    newPlayer);
            }
            else if (ServerSideSettings.CurrentSettings().lootSetupRecovery_onJoin)
            {
                photonView.RPC("SetUp", PhotonTargets.All);
            }
        }
    }

    /// <summary>
    /// Registration with the arena marks the pickup as set up on each client.
    /// </summary>
    [PunRPC]
    public void SetUp() // No arguments, as this requires no synchronization
    {
        Arena.Current().RegisterGrenadePickup(this);
        isSetUp = true;
    }

    [PunRPC]
    void PickUp(int pickerId)
    {
        // Only master client can directly manipulate the loot.
        // Other clients request loot
        if (!PhotonNetwork.isMasterClient) return;

        // Race condition, someone got the item before this person could
        if (isHidden && crateId == NOCRATE) return;

        PhotonView view = PhotonView.Find(pickerId);
        NetworkedPlayer player;

        if (view != null && NetworkedPlayer.TryGetFromPhotonView(view, out player) && player != null)
        {
            player.photonView.RPC(
                "GiveGrenadePickup",
                PhotonTargets.All,
                photonView.viewID
                );
            // Hidden before Uncrate so a later PickUp request hits the check above.
            isHidden = true;
            Uncrate();
        }
    }

    public override void RegisterWithPlayer(NetworkedPlayer player)
    {
        if (player != null && player == NetworkedPlayer.myPlayer) // Only do this for myPLayer
        {
            player.RegisterGrenadePickupForComparison(this);

        }
    }

    public override void DeregisterWithPlayer(NetworkedPlayer player)
    {
        if (player != null && player == NetworkedPlayer.myPlayer) // Only do this for myPlayer
        {
            player.DeregisterGrenadePickupForComparison(this);
        }
    }

    public override void RecoverSetup()
    {
        if (photonView.isMine && !isSetUp) // Only for the master client
        {
            photonView.RPC("SetUp", PhotonTargets.All);
        }
    }
}
