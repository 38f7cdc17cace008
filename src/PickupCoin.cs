/*
 * A networked coin. The owning client simulates it with physics and destroys it after ten seconds.
 * Remote copies are kinematic and follow the pose that OnPhotonSerializeView streams from the
 * owner. The PickUp RPC takes effect only on the owner's copy. It gives the player one coin on
 * every client, shows either a magnet flight or a coin effect, and then destroys the coin across
 * the network.
 */
using UnityEngine;

public class PickupCoin : Photon.MonoBehaviour {
    [SerializeField]
    public Transform rotateContainer;

    private bool pickedUp;
    private Arena parentArena;

    #region Network Data
    private bool initialized = false;
    private Vector3 syncedPosition;
    protected Quaternion syncedRotation;

    #endregion

    void Start() {
        parentArena = Arena.Current();
        // Only the owner runs physics. Remote copies stay kinematic, so the physics engine doesn't
        // fight the synced pose.
        if (photonView.isMine) {
            GetComponent<Rigidbody>().isKinematic = false;
        }
        else {
            GetComponent<Rigidbody>().isKinematic = true;
        }
        StartCoroutine(WaitThenDestroy(10f));
    }

    System.Collections.IEnumerator WaitThenDestroy(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        // Only the owner may destroy a networked object, and the coin may already be gone by the
        // time the wait ends.
        if (this != null && photonView != null && photonView.isMine) {
            PhotonNetwork.Destroy(photonView);
        }
    }

    void Update() {
        if (!photonView.isMine) {
            // Remote copies snap when more than 10 units off. Otherwise they close 10 times
            // deltaTime of the gap each frame.
            if (Vector3.Distance(transform.position, syncedPosition) > 10f) {
                transform.position = syncedPosition;
            } else {
                transform.position = Vector3.Lerp(transform.position, syncedPosition, 10f * Time.deltaTime);
            }
            transform.rotation = Quaternion.Slerp(transform.rotation, syncedRotation, 10f * Time.deltaTime);
        }
    }

    [PunRPC]
    void PickUp(int playerPhotonViewId, bool magnet) {
        if (pickedUp) return;
        // RPCs may reach any copy, but only the owning client acts on them.
        if (!photonView.isMine) return;
        PhotonView view = PhotonView.Find(playerPhotonViewId);
        if (view != null) {
            NetworkedPlayer np = view.GetComponent<NetworkedPlayer>();
            if (np != null) {
                // GiveCoins with a count of 1 runs on every client.
                np.photonView.RPC("GiveCoins", PhotonTargets.All, 1);
                if (magnet) {
                    foreach (PhotonPlayer p in PhotonNetwork.playerList) {
                        // Sends ShowMagnetCoin to every player except the one who owns the
                        // picker's view. If the picker's AiPhotonViewId is zero or more, everyone
                        // is included.
                        if (np.photonView.owner != p || np.AiPhotonViewId() >= 0) {
                            Arena.Current().photonView.RPC("ShowMagnetCoin", p, rotateContainer.position, rotateContainer.rotation, playerPhotonViewId);
                        }
                    }

                }
                else {
                    np.photonView.RPC("ShowVisualEffect", PhotonTargets.All, (int)NetworkedPlayer.VisualEffectType.Coin);
                }
            }
            // The coin is destroyed whenever the view is found, even if that view has no
            // NetworkedPlayer.
            PhotonNetwork.Destroy(gameObject);
        }
    }

    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            // The owner sends position and then rotation; the reading branch must take them in the
            // same order.
            syncedPosition = transform.position;
            syncedRotation = transform.rotation;

            stream.SendNext(syncedPosition);
            stream.SendNext(syncedRotation);
        } else {
            syncedPosition = (Vector3)stream.ReceiveNext();
            syncedRotation = (Quaternion)stream.ReceiveNext();
            // The first state received snaps the copy into place; Update smooths every later one.
            if (!initialized) {
                transform.position = syncedPosition;
                transform.rotation = syncedRotation;
                initialized = true;
            }
        }
    }
}
