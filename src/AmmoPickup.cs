/*
 * Networked ammo pickup holding one of three gun ammo types. The master client spawns it, then
 * broadcasts SetUp so every client shows the matching model and registers it with the arena.
 * Pickup requests, crating and fall-out-of-world checks are decided on the master. Update runs on
 * every client and turns the synced hidden and crated flags into visibility, trigger and physics
 * changes.
 */
using UnityEngine;

public class AmmoPickup : WorldPickup {
    [SerializeField]
    private GameObject smgAmmo;
    [SerializeField]
    private GameObject shotgunAmmo;
    [SerializeField]
    private GameObject rifleAmmo;
    [HideInInspector]
    public Gun.Type ammoType;
    [HideInInspector]
    public int ammoAmount;
    /// <summary>
    /// Both flags are recomputed or compared each frame, so Update only reacts when the crated
    /// state actually changes.
    /// </summary>
    private bool isCrated = false;
    private bool wasCrated = false;
    public static AmmoPickup Create(Gun.Type forGunType) {
        // Non-master clients get null, so callers must handle a null result.
        if (!PhotonNetwork.isMasterClient)
            return null;
        // Spawns 10 units below the origin; the position is set later, for example by Crate.
        GameObject ammoObj = PhotonNetwork.InstantiateSceneObject("Prefabs/AmmoPickup", Vector3.down * 10, Quaternion.identity, 0, new object[] { });
        AmmoPickup thisAmmo = ammoObj.GetComponent<AmmoPickup>();
        if (thisAmmo != null) {
            thisAmmo.photonView.RPC("SetUp", PhotonTargets.All, (int)forGunType, AmmoAmount(forGunType));
            thisAmmo.isHidden = false;
        }
        return thisAmmo;
    }
    /// <summary>
    /// Returns 50 for SMG, 4 for SHOTGUN, 30 for RIFLE, and 0 for any other type.
    /// </summary>
    public static int AmmoAmount(Gun.Type forGunType) {
        switch (forGunType) {
            case Gun.Type.SMG:
                return 50;
            case Gun.Type.SHOTGUN:
                return 4;
            case Gun.Type.RIFLE:
                return 30;
        }
        return 0;
    }
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
        if (photonView.isMine) {
            // A set-up pickup is re-sent only to the joiner. One that was never set up gets a
            // random type broadcast to all, if the server settings enable that recovery.
            if (isSetUp) {
                photonView.RPC("SetUp", newPlayer, (int)ammoType, ammoAmount);
            } else if (ServerSideSettings.CurrentSettings().lootSetupRecovery_onJoin) {
                // Equal weights give each of the three types about the same chance.
                Gun.Type newType = Util.WeightedChoice(new[] { 1f, 1f, 1f }, new[] { Gun.Type.SMG, Gun.Type.SHOTGUN, Gun.Type.RIFLE });
                photonView.RPC("SetUp", PhotonTargets.All, (int)newType, AmmoAmount(newType));
            }
        }
    }

    [PunRPC]
    public void SetUp(int type, int amount) {
        ammoType = (Gun.Type)type;
        ammoAmount = amount;
        // Turning all three models off first leaves exactly one active for a known type, or none
        // for any other value.
        smgAmmo.gameObject.SetActive(false);
        shotgunAmmo.gameObject.SetActive(false);
        rifleAmmo.gameObject.SetActive(false);
        switch (ammoType) {
            case Gun.Type.SMG:
                smgAmmo.gameObject.SetActive(true);
                break;
            case Gun.Type.SHOTGUN:
                shotgunAmmo.gameObject.SetActive(true);
                break;
            case Gun.Type.RIFLE:
                rifleAmmo.gameObject.SetActive(true);
                break;
        }
        Arena.Current().RegisterAmmoPickup(this);
        isSetUp = true;
    }
    [PunRPC]
    private void PickUp(int pickerId) {
        if (!PhotonNetwork.isMasterClient)
            return;

        // After the first successful pickup isHidden is true, so a second request cannot grant the
        // same ammo twice.
        if (isHidden)
            return;
        PhotonView picker = PhotonView.Find(pickerId);
        if (picker != null && NetworkedPlayer.TryGetFromPhotonView(picker, out NetworkedPlayer player)) {
            if (player != null) {
                // Passes type, amount, position and this view's id so every client can apply the
                // grant.
                player.photonView.RPC("GiveAmmo", PhotonTargets.All, (int)ammoType, ammoAmount, transform.position, photonView.viewID);
                isHidden = true;
                Uncrate();
            }
        }
    }
    public void Crate(int crateId, Vector3 position) {
        if (!PhotonNetwork.isMasterClient)
            return;
        PhotonView crateView = PhotonView.Find(crateId);
        if (crateView != null) {
            CratePickup crate = crateView.GetComponent<CratePickup>();
            if (crate != null) {
                // Jitters the drop by up to 0.25 units on x and z around the crate position.
                syncedPosition = position + Vector3.right * Random.Range(-0.25f, 0.25f) + Vector3.forward * Random.Range(-0.25f, 0.25f);
                syncedRotation = Quaternion.identity;
                transform.position = syncedPosition;
                transform.rotation = syncedRotation;
                isHidden = false;
                this.crateId = crateId;
            }
        }
    }
    protected override void Update() {
        isCrated = crateId != NOCRATE;
        // The owner simulates physics only while the pickup is free and visible. A crated pickup,
        // or any copy on a non-owner, stays kinematic and follows synced state.
        if (!isCrated && !isHidden && photonView.isMine && rigidbody.isKinematic) {
            rigidbody.isKinematic = false;
        } else if (isCrated || (!photonView.isMine && !rigidbody.isKinematic)) {
            rigidbody.isKinematic = true;
        }

        if (isHidden != wasHidden || isCrated != wasCrated) {
            if (isHidden) {
                Hide();
            } else {
                if (!isCrated) {
                    Show();
                } else {
                    Hide();
                    // A crated pickup stays hidden but keeps its trigger in place, so it can still
                    // be picked up while inside the crate.
                    pickupTrigger.Enable();
                }
                transform.position = syncedPosition;
                transform.rotation = syncedRotation;
            }
            wasHidden = isHidden;
            wasCrated = isCrated;
        }

        if (PhotonNetwork.isMasterClient) {
            // Anything that has fallen below y = -100 is treated as lost and hidden.
            if (transform.position.y < -100f) {
                isHidden = true;
            }
        }
    }

    public override void RecoverSetup() {
        // Only an owner whose SetUp never arrived picks a random type and broadcasts it.
        if (photonView.isMine && !isSetUp) {
            Gun.Type newType = Util.WeightedChoice(new[] { 1f, 1f, 1f }, new[] { Gun.Type.SMG, Gun.Type.SHOTGUN, Gun.Type.RIFLE });
            photonView.RPC("SetUp", PhotonTargets.All, (int)newType, AmmoAmount(newType));
        }
    }
}
