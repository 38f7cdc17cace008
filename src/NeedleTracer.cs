/*
 * A target-seeking projectile like HomingTracer. It is reset in Start instead of Init and has no
 * range limit. It moves forward at adjustedSpeed every frame until its first collision, with no
 * check that the speed is positive. Cast only sets doesHit and ignores the shooter's own collider.
 * It does not change adjustedSpeed.
 */
using UnityEngine;

public class NeedleTracer : BulletTracer
{
    /// <summary>
    /// Latched by the first collision. It stops every later collision and all movement in Update.
    /// </summary>
    private bool didHit;
    /// <summary>
    /// Copied from Cast. Only when it is true does a player hit send HitCheck.
    /// </summary>
    private bool doesHit;
    private NetworkedPlayer target;
    /// <summary>
    /// Keeps the wide 85-degree search cone until a target is first found; after that the cone is
    /// 60 degrees.
    /// </summary>
    private bool firstTarget = true;
    private Vector3 lastPos = Vector3.zero;
    /// <summary>
    /// Time.time of the next allowed scan. Zero makes the first Update scan at once.
    /// </summary>
    private float nextHitTargetAcquire;
    private const float targetAcquirePeriod = .10f;

    protected override void Start() {
        base.Start();
        didHit = false;
        firstTarget = true;
        lastPos = Vector3.zero;
        nextHitTargetAcquire = 0f;
    }

    private void OnCollisionEnter(Collision c) {
        if (didHit) return;

        // Layer 10 stops the needle and schedules its destruction in slot 1 of destroyJobs, with
        // no damage message.
        if (c.collider.gameObject.layer == 10) {
            ObjectPoolManager.CreatePooled(destroyEffect, transform.position, transform.rotation);
            adjustedSpeed = 0f;
            destroyJobs[1] = new Job(WaitThenDestroy(timeToLive, true), true);
            didHit = true;
            SoundManager.PlaySoundAt(hitSound, transform.position);
            return;
        }

        NetworkedPlayer np = c.collider.gameObject.GetComponent<NetworkedPlayer>();

        if (np != null && np != shooter) {
            if (doesHit) {
                // The target is the owner of the player's view, or the master client if that view
                // has no owner. The RPC carries damage, impact point, the shooter's IDs, zero and
                // the network time.
                np.photonView.RPC("HitCheck", (np.photonView.owner != null) ? np.photonView.owner : PhotonNetwork.masterClient, damage, transform.position, shooter.photonView.viewID, shooter.AiPhotonViewId(), 0d, PhotonNetwork.time);
                // Pushes the RPC out now rather than at the next send interval.
                PhotonNetwork.SendOutgoingCommands();
            }

            ObjectPoolManager.CreatePooled(destroyEffect, transform.position, transform.rotation);
            adjustedSpeed = 0f;
            destroyJobs[2] = new Job(WaitThenDestroy(timeToLive, true), true);
            didHit = true;
            SoundManager.PlaySoundAt(hitSound, transform.position);
        }
    }

    protected override void Update() {
        if (didHit) return;

        // Rescans at most every 0.1 seconds. Candidates must be alive, not the shooter, within the
        // horizontal cone, and clear along the mask 1024 raycast. The nearest of them wins.
        if (Time.time >= nextHitTargetAcquire) {
            target = null;
            foreach (NetworkedPlayer np in FindObjectsOfType<NetworkedPlayer>()) {
                if (!np.IsAlive()) continue;
                if (np == shooter) continue;

                Vector3 offset = np.transform.position + (Vector3.up * 0.5f) - transform.position;
                // Uses only the horizontal angle. Example: a player 10 ahead and 20 to the side is
                // at about 63 degrees, which is accepted only before the first lock.
                float angle = Vector3.Angle(new Vector3(transform.forward.x, 0f, transform.forward.z), new Vector3(offset.x, 0f, offset.z));
                if (angle <= ((firstTarget) ? 85 : 60) && !Physics.Raycast(transform.position, offset.normalized, offset.magnitude, 1024)) {
                    if (target == null || (offset.sqrMagnitude < (target.transform.position + (Vector3.up * 0.5f) - transform.position).sqrMagnitude)) {
                        target = np;
                    }
                }
            }
            if (target != null) firstTarget = false;
            nextHitTargetAcquire = Time.time + targetAcquirePeriod;
        }
        // A target that has died since the scan is dropped until the next scan.
        if (target != null && !target.IsAlive()) {
            target = null;
        }

        if (target != null) {
            Vector3 dir = target.transform.position + (Vector3.up *0.5f) - transform.position;
            // Skips the turn when the aim point coincides with the needle. Otherwise it turns at
            // up to 360 degrees per second.
            if (dir != Vector3.zero)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir, Vector3.up), 360f * Time.deltaTime);
        }

        // With zero adjustedSpeed the needle stays put but still steers.
        transform.position += transform.forward * Time.deltaTime * adjustedSpeed;
    }

    public override void Cast(bool doesHit, Collider[] ignore = null) {
        this.doesHit = doesHit;
        // Ignores collisions with the single Collider found on the shooter's own object.
        Physics.IgnoreCollision(GetComponent<Collider>(), shooter.GetComponent<Collider>());
    }
} 
