/*
 * A networked mine. On the owning client, Setup starts a drop: the mine rolls along a line toward
 * a target point while rising on an arc and making one full spin. At landing it checks once for
 * enemies. After that it explodes on trigger contact, on a StartTimer timeout, or when the landing
 * check finds a player. Remote copies smooth toward the pose streamed by OnPhotonSerializeView. An
 * explosion plays the effect on every client through an RPC, sends one HitCheck per other player
 * in the blast sphere, and destroys the mine two seconds later. A ten-second failsafe started in
 * Start also destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Mine : Photon.MonoBehaviour
{
    /// <summary>
    /// Enabled by Setup. Its trigger contacts drive OnTriggerEnter.
    /// </summary>
    [SerializeField]
    private SphereCollider collider;
    [SerializeField]
    private ParticleSystem radiusEffect;
    [SerializeField]
    private GameObject explosionEffects;
    [SerializeField]
    private GameObject mineModel;
    [SerializeField]
    private Color friendlyColor;
    [SerializeField]
    private LayerMask explodeMask;
    [SerializeField]
    private float damage;
    [SerializeField]
    private AnimationCurve dropArc;
    [SerializeField]
    private Transform blastCenter;
    [SerializeField]
    private float blastRadius;

    /// <summary>
    /// The model's authored scale, saved in Start. Every copy grows the model from zero back to
    /// this size.
    /// </summary>
    private Vector3 fullModelScale;
    private NetworkedPlayer owner;
    /// <summary>
    /// Latch that lets Explode run once, whatever calls it first.
    /// </summary>
    private bool exploded;
    /// <summary>
    /// True from Setup until the drop ends. Trigger contacts are ignored while it is set.
    /// </summary>
    private bool dropping;
    /// <summary>
    /// The start, current and target points of the drop on its ground line. The arc height is added
    /// on top of basePosition when the transform is set.
    /// </summary>
    private Vector3 startBasePosition;
    private Vector3 basePosition;
    private Vector3 targetBasePosition;
    private Quaternion startRotation;
    private float endRotationAngle;
    private Vector3 endRotationAxis;
    /// <summary>
    /// Length of the ground line, used to turn distance covered into drop progress t from 0 to 1.
    /// </summary>
    private float distToTarget;

    #region Network Data
    /// <summary>
    /// Lets the first state received snap the transform; later states are smoothed in Update.
    /// </summary>
    private bool initialized = false;
    private Vector3 syncedPosition;
    protected Quaternion syncedRotation;

    #endregion
    private float t;

    /// <summary>
    /// Runs on every client through the RPC sent by Explode. It hides the model, clears the radius
    /// effect and plays each particle system under explosionEffects.
    /// </summary>
    [PunRPC]
    void DoExplodeEffect() {
        mineModel.SetActive(false);
        radiusEffect.Stop();
        radiusEffect.Clear();
        foreach (ParticleSystem effect in explosionEffects.GetComponentsInChildren<ParticleSystem>()) {
            effect.Play();
        }
    }

    void Start() {
        // Saves the model's scale and then shrinks it to zero, so it grows in through Update.
        fullModelScale = mineModel.transform.localScale;
        mineModel.transform.localScale = Vector3.zero;
        // A remote copy holds its spawn pose until the first network state arrives.
        syncedPosition = transform.position;
        syncedRotation = transform.rotation;
        // The radius effect starts after half a second, but only if the model is still shown by
        // then.
        StartCoroutine(WaitThenEnableRadiusEffect(0.5f));
        StartCoroutine(FailsafeDestroy(10f));
    }

    IEnumerator FailsafeDestroy(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        StartCoroutine(SafeDestroy());
    }

    IEnumerator WaitThenEnableRadiusEffect(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        if (mineModel != null && mineModel.activeInHierarchy && radiusEffect != null)
            radiusEffect.Play();
    }
    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        // Only the owner writes, and the reader must read position and rotation in the same order
        // they are sent.
        if (stream.isWriting) {
            syncedPosition = transform.position;
            syncedRotation = transform.rotation;

            stream.SendNext(syncedPosition);
            stream.SendNext(syncedRotation);
        } else {
            syncedPosition = (Vector3)stream.ReceiveNext();
            syncedRotation = (Quaternion)stream.ReceiveNext();
            if (!initialized) {
                transform.position = syncedPosition;
                transform.rotation = syncedRotation;
                initialized = true;
            }
        }
    }

    void Update() {
        if (!photonView.isMine) {
            // A copy more than 5 units off snaps to the received position. Otherwise it lerps at
            // 10 times deltaTime. Example: at a deltaTime of 0.02 it closes 20 percent of the gap
            // each frame.
            if (Vector3.Distance(transform.position, syncedPosition) > 5f) {
                transform.position = syncedPosition;
            }
            else {
                transform.position = Vector3.Lerp(transform.position, syncedPosition, 10f * Time.deltaTime);
            }
            transform.rotation = Quaternion.Slerp(transform.rotation, syncedRotation, 10f * Time.deltaTime);
        }
        else {
            if (dropping) {
                if (basePosition != targetBasePosition) {
                    // The base point moves at 2 units per second, so a 3-unit drop takes 1.5
                    // seconds.
                    basePosition = Vector3.MoveTowards(basePosition, targetBasePosition, 2f * Time.deltaTime);
                    // Progress is the distance covered divided by distToTarget. Example: 1.5 of 3
                    // units gives t = 0.5. A zero-length drop never reaches this line, because the
                    // base point already equals the target.
                    t = Mathf.InverseLerp(0f, distToTarget, Vector3.Distance(startBasePosition, basePosition));
                    // Height above the ground line is dropArc at t, scaled by 0.5 units.
                    transform.position = basePosition + dropArc.Evaluate(t) * Vector3.up * 0.5f;
                    // Spins from 0 to 360 degrees in step with t, about the axis saved in Setup.
                    transform.rotation = Quaternion.AngleAxis(Mathf.Lerp(0f, endRotationAngle, t), endRotationAxis) * startRotation;
                }
                else {
                    // On arrival the drop ends and one proximity check runs. If no enemy is
                    // inside, the mine waits for a trigger contact or the timer.
                    dropping = false;
                    TryExplode();
                }
            }
        }
        // Runs on every copy, growing the model 5 units per second on each axis until it reaches
        // full size.
        if (mineModel.transform.localScale != fullModelScale) {
            mineModel.transform.localScale = Vector3.MoveTowards(mineModel.transform.localScale, fullModelScale, 5f * Time.deltaTime);
        }
        // Once DoExplodeEffect hides the model, this keeps the radius effect stopped and cleared.
        if (mineModel == null || !mineModel.activeInHierarchy) {
            if (radiusEffect != null && radiusEffect.isPlaying) {
                radiusEffect.Stop();
                radiusEffect.Clear();
            }
        }
    }

    /// <summary>
    /// Disables the collider until the end of the current frame, then enables it again if it still
    /// exists.
    /// </summary>
    IEnumerator FlickerCollider() {
        if (collider != null) {
            collider.enabled = false;
        }
        yield return new WaitForEndOfFrame();
        if (collider != null) {
            collider.enabled = true;
        }
    }

    /// <summary>
    /// Must run on the owning client to start the drop from the current pose. Without an owner,
    /// OnTriggerEnter ignores every contact.
    /// </summary>
    public void Setup(NetworkedPlayer owner, Vector3 targetPos) {
        this.owner = owner;
        // An owner whose AiPhotonViewId is below zero gets the radius effect tinted with
        // friendlyColor.
        if (owner.AiPhotonViewId() < 0) {
            var main = radiusEffect.main;
            main.startColor = friendlyColor;
        }
        dropping = true;
        startBasePosition = transform.position;
        basePosition = transform.position;
        targetBasePosition = targetPos;
        distToTarget = Vector3.Distance(basePosition, targetBasePosition);
        startRotation = transform.rotation;
        endRotationAngle = 360f;
        // The spin axis is captured now, so the turning in Update does not change it.
        endRotationAxis = transform.right;
        collider.enabled = true;
    }

    /// <summary>
    /// The timer detonates the mine whatever it touches. If the mine has already exploded,
    /// Explode's latch makes this do nothing.
    /// </summary>
    public void StartTimer(float timeout) {
        StartCoroutine(WaitThenExplode(timeout));
    }

    IEnumerator WaitThenExplode(float timeout) {
        yield return new WaitForSeconds(timeout);
        Explode();
    }

    /// <summary>
    /// After landing, any collider belonging to a player other than the owner detonates the mine.
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        if (owner == null) return;
        if (exploded) return;
        if (dropping) return;

        NetworkedPlayer np = other.GetComponentInParent<NetworkedPlayer>();
        
        if (np != null && np != owner) {
            Explode();
        }
    }

    /// <summary>
    /// Detonates at landing only if a player other than the owner is already inside the blast
    /// radius. Triggers are ignored by the overlap.
    /// </summary>
    private void TryExplode() {
        foreach (Collider col in Physics.OverlapSphere(blastCenter.position, blastRadius, explodeMask, QueryTriggerInteraction.Ignore)) {
            NetworkedPlayer np = col.GetComponentInParent<NetworkedPlayer>();
            if (np != null && np != owner) {
                Explode();
                break;
            }
        }
    }

    private void Explode() {
        if (exploded) return;
        exploded = true;
        photonView.RPC("DoExplodeEffect", PhotonTargets.All);
        // A player with several colliders in the sphere is counted once, so each player gets a
        // single HitCheck.
        List<NetworkedPlayer> hit = new List<NetworkedPlayer>();
        foreach (Collider col in Physics.OverlapSphere(blastCenter.position, blastRadius, explodeMask, QueryTriggerInteraction.Ignore)) {
            NetworkedPlayer np = col.GetComponentInParent<NetworkedPlayer>();
            if (np != null && np != owner && !hit.Contains(np)) {
                hit.Add(np);
                // HitCheck goes to the master client for an AIPlayer, otherwise to the owner of
                // the player's view. It carries the damage, the mine's position, the direction
                // from the mine to the player, the owner's IDs and the network time. Without an
                // owner, no damage is sent but the effect still plays.
                if (owner != null)
                    np.photonView.RPC("HitCheck", (np is AIPlayer) ? PhotonNetwork.masterClient : np.photonView.owner, damage, transform.position, np.transform.position - transform.position, owner.photonView.viewID, owner.AiPhotonViewId(), 0d, PhotonNetwork.time);
            }
        }
        // The two-second delay lets the explosion effect play before the mine is removed.
        StartCoroutine(WaitThenDestroy(2f));
    }

    IEnumerator WaitThenDestroy(float timeout) {
        yield return new WaitForSeconds(timeout);
        StartCoroutine(SafeDestroy());
    }

    /// <summary>
    /// Waits frame by frame until this copy is owned locally and this client is the master. Only
    /// then does it call PhotonNetwork.Destroy. The wait also ends early if the object is destroyed
    /// meanwhile.
    /// </summary>
    IEnumerator SafeDestroy() {
        while (this != null && gameObject != null && photonView != null && !(photonView.isMine && PhotonNetwork.isMasterClient)) {
            yield return new WaitForEndOfFrame();
        }
        if (this != null && gameObject != null && photonView != null) {
            PhotonNetwork.Destroy(gameObject);
        }
    }
}
