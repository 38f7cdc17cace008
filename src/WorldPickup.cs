/*
 * A networked world item synced over Photon. The owner streams its pose, hidden flag and crate
 * link, and every other client eases its transform toward the last received pose with a kinematic
 * rigidbody. Hiding is a shared flag rather than destruction; each client notices a change of
 * isHidden in Update and toggles lasers, solid colliders, renderers and the pickup trigger. The
 * master client places items through Drop, puts them to sleep three seconds later and rescues
 * items that fall below the world. Subclasses override the empty registration and setup hooks,
 * which WorldPickupTrigger calls as players enter or leave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldPickup : Photon.PunBehaviour
{
    protected const int NOCRATE = -1;

    [SerializeField]
    protected Rigidbody rigidbody;

    [SerializeField]
    protected WorldPickupTrigger pickupTrigger;

    [SerializeField]
    protected Collider defaultCollider;

    protected bool isSetUp;

    protected bool isHidden;

    protected bool wasHidden;

    private bool syncInitialized;

    protected Vector3 syncedPosition;

    protected Quaternion syncedRotation;

    private int verticalResets;

    /// <summary>
    /// Holds the PhotonView ID of the crate containing this item, or NOCRATE; Uncrate uses it to
    /// notify that crate.
    /// </summary>
    [HideInInspector]
    public int crateId = NOCRATE;

    /// <summary>
    /// Reads must match the write order exactly: position, rotation, hidden flag, crate ID. The
    /// first received update snaps the transform, so a client does not glide the item in from
    /// wherever the object was created.
    /// </summary>
    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            syncedPosition = transform.position;
            syncedRotation = transform.rotation;
            stream.SendNext(syncedPosition);
            stream.SendNext(syncedRotation);
            stream.SendNext(isHidden);
            stream.SendNext(crateId);
        }
        else
        {
            syncedPosition = (Vector3)stream.ReceiveNext();
            syncedRotation = (Quaternion)stream.ReceiveNext();
            isHidden = (bool)stream.ReceiveNext();
            crateId = (int)stream.ReceiveNext();

            if (!syncInitialized)
            {
                transform.position = syncedPosition;
                transform.rotation = syncedRotation;
                syncInitialized = true;
            }
        }
    }

    protected virtual void Update()
    {
        // Only the owner simulates physics, and only while the item is shown; every other client
        // keeps the body kinematic and follows the stream.
        if(!isHidden && photonView.isMine && rigidbody.isKinematic)
        {
            rigidbody.isKinematic = false;
        }
        else if(!photonView.isMine && !rigidbody.isKinematic)
        {
            rigidbody.isKinematic = true;
        }

        
        // Reacts to a change of the flag rather than its value, so Hide or Show runs once per
        // transition, whether the flag was set locally or received.
        if(isHidden != wasHidden)
        {
            if(isHidden)
            {
                Hide();
            }
            else
            {
                Show();
                // On reappearing, the item jumps to the synced pose instead of easing from where
                // it was hidden.
                transform.position = syncedPosition;
                transform.rotation = syncedRotation;
            }

            wasHidden = isHidden;
        }

        if (!photonView.isMine)
        {
            if (transform.position != syncedPosition)
            {
                transform.position = Vector3.Lerp(transform.position, syncedPosition, 5f * Time.deltaTime);
            }

            if (transform.rotation != syncedRotation)
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, syncedRotation, 5f * Time.deltaTime);
            }
        }

        // Validate the pickup is still in play bounds
        if (PhotonNetwork.isMasterClient)
        {
            // An item below y = -100 is lifted back to y = 1 with zero velocity up to ten times;
            // after that the master hides it. The counter is never reset.
            if (transform.position.y < -100)
            {
                if (verticalResets >= 10)
                {
                    isHidden = true;
                }
                else
                {
                    rigidbody.velocity = Vector3.zero;
                    transform.position = new Vector3(transform.position.x, 1f, transform.position.z);
                    verticalResets++;
                }
            }
        }
    }

    public bool IsHidden()
    {
        return isHidden;
    }

    protected void Show()
    {
        // Includes inactive lasers because Hide deactivates their GameObjects. Trigger colliders
        // are left on throughout, since the pickup trigger is switched by position instead.
        LaserPointer[] lasers = GetComponentsInChildren<LaserPointer>(true);
        foreach (var l in lasers)
        {
            l.gameObject.SetActive(true);
        }

        Collider[] col = GetComponentsInChildren<Collider>();
        foreach (var c in col)
        {
            if (!c.isTrigger)
            {
                c.enabled = true;
            }
        }

        MeshRenderer[] meshRends = GetComponentsInChildren<MeshRenderer>();
        foreach(var rend in meshRends)
        {
            rend.enabled = true;
        }

        if (photonView.isMine)
        {
            rigidbody.isKinematic = false;
        }

        pickupTrigger.Enable();
    }

    protected void Hide()
    {
        LaserPointer[] lasers = GetComponentsInChildren<LaserPointer>();
        foreach (var l in lasers)
        {
            l.gameObject.SetActive(false);
        }

        Collider[] col = GetComponentsInChildren<Collider>();
        foreach (var c in col)
        {
            if (!c.isTrigger)
            {
                c.enabled = false;
            }
        }

        MeshRenderer[] meshRends = GetComponentsInChildren<MeshRenderer>();
        foreach (var rend in meshRends)
        {
            rend.enabled = false;
        }

        rigidbody.isKinematic = true;

        pickupTrigger.Disable();
    }

    public void Drop(Vector3 position, Quaternion orientation, bool isHidden = false)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        syncedPosition = position;
        syncedRotation = orientation;
        transform.position = syncedPosition;
        transform.rotation = syncedRotation;
        this.isHidden = isHidden;

        // Update applies the hidden flag set here at its next change check. The freeze runs three
        // seconds later, and only if this client is still master.
        StartCoroutine(WaitThenFreeze());
    }

    protected IEnumerator WaitThenFreeze()
    {
        yield return new WaitForSeconds(3f);

        if (PhotonNetwork.isMasterClient)
        {
            rigidbody.velocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
            rigidbody.Sleep();
        }
    }

    public void RegisterCrateId(int id)
    {
        crateId = id;
    }

    protected void Uncrate()
    {
        // The crate ID is cleared even when no crate view is found, so RemovePickup is sent at
        // most once per registration.
        if (crateId != NOCRATE)
        {
            PhotonView crateView = PhotonView.Find(crateId);
            if (crateView != null)
            {
                crateView.photonView.RPC("RemovePickup", PhotonTargets.All, new object[] { photonView.viewID });
            }
            crateId = NOCRATE;
        }
    }

    public virtual void RegisterWithPlayer(NetworkedPlayer player)
    {

    }

    public virtual void DeregisterWithPlayer(NetworkedPlayer player)
    {

    }

    public bool IsSetUp()
    {
        return isSetUp;
    }

    public virtual void RecoverSetup()
    {

    }
}
