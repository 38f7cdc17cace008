/*
 * A reusable projectile that flies along its own forward axis and bends toward the nearest living
 * player other than the shooter. Init clears the state left from the last flight. Cast then
 * launches it and sets whether a player hit sends damage. Every frame Update moves it, and at most
 * every 0.1 seconds it rescans for a target and turns toward it. The first collision ends the
 * flight: it plays the effect and sound, stops the tracer, queues its destruction in a destroyJobs
 * slot, and may send a HitCheck RPC. From then on, both collisions and Update do nothing.
 */
using UnityEngine;

public class HomingTracer : BulletTracer
{
    /// <summary>
    /// Set on the first collision. It blocks every later collision and also stops Update from
    /// moving or steering the tracer.
    /// </summary>
    private bool didHit;
    /// <summary>
    /// Copied from Cast. A player collision sends HitCheck only when this is true; otherwise the
    /// hit shows only the effect and sound.
    /// </summary>
    private bool doesHit;
    private NetworkedPlayer target;
    /// <summary>
    /// Widens the search cone to 85 degrees until any target has been found. After that the cone is
    /// 60 degrees for the rest of the flight.
    /// </summary>
    private bool firstTarget = true;
    private Vector3 lastPos = Vector3.zero;
    /// <summary>
    /// Time.time at which the next target scan may run. Zero makes the first Update scan at once.
    /// </summary>
    private float nextHitTargetAcquire;
    private const float targetAcquirePeriod = .10f;

    /// <summary>
    /// Update moves the tracer only while adjustedSpeed is positive, and Cast sets adjustedSpeed
    /// from speed.
    /// </summary>
    public override void Init() {
        base.Init();
        didHit = false;
        doesHit = false;
        firstTarget = true;
        target = null;
        lastPos = Vector3.zero;
        nextHitTargetAcquire = 0f;
        // Movement comes from the transform in Update. Any rigidbody velocity left from an earlier
        // flight would add motion on top of it.
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }

    private void OnCollisionEnter(Collision c) {
        if (didHit) return;

        // Hitting layer 10 stops the tracer without any damage message. Slot 1 of destroyJobs is
        // shared with the range timeout in Update; slot 2 is used for player hits.
        if (c.collider.gameObject.layer == 10) {
            if (destroyEffect != null) ObjectPoolManager.CreatePooled(destroyEffect, transform.position, transform.rotation);

            adjustedSpeed = 0f;
            destroyJobs[1] = new Job(WaitThenDestroy(timeToLive, true), true);
            didHit = true;
            SoundManager.PlaySoundAt(hitSound, transform.position);
            return;
        }

        NetworkedPlayer np = c.collider.gameObject.GetComponent<NetworkedPlayer>();

        // The shooter's own player is skipped, so a tracer can't damage the player who fired it.
        if (np != null && np != shooter) {
            if (doesHit) {
                // Sends the RPC to the owner of the player's view, or to the master client when
                // that view has no owner. The arguments are damage, impact point, the shooter's
                // view ID, the shooter's AiPhotonViewId, zero and the current network time.
                np.photonView.RPC("HitCheck", (np.photonView.owner != null) ? np.photonView.owner : PhotonNetwork.masterClient, damage, transform.position, shooter.photonView.viewID, shooter.AiPhotonViewId(), 0d, PhotonNetwork.time);
                // Flushes the queued RPC now instead of waiting for the next send interval.
                PhotonNetwork.SendOutgoingCommands();
            }

            if (destroyEffect != null) ObjectPoolManager.CreatePooled(destroyEffect, transform.position, transform.rotation);

            adjustedSpeed = 0f;
            destroyJobs[2] = new Job(WaitThenDestroy(timeToLive, true), true);
            didHit = true;
            SoundManager.PlaySoundAt(hitSound, transform.position);


        }
    }

    protected override void Update() {
        if (didHit || adjustedSpeed <= 0f) {
            return;
        }
        // Past range the tracer stops and schedules its own destruction. The zero speed makes
        // every later frame return at the check above.
        if (adjustedSpeed != 0f && distanceTravelled > range) {
            destroyJobs[1] = new Job(WaitThenDestroy(timeToLive, true), true);
            adjustedSpeed = 0f;
            return;
        }

        // Limiting the FindObjectsOfType scan to one per 0.1 seconds keeps its cost down.
        if (Time.time >= nextHitTargetAcquire) {
            target = null;
            foreach (NetworkedPlayer np in FindObjectsOfType<NetworkedPlayer>()) {
                if (!np.IsAlive()) continue;
                if (np == shooter) continue;

                // The aim point is 0.5 units above the player's position.
                Vector3 offset = np.transform.position + (Vector3.up * 0.5f) - transform.position;
                // Only the horizontal angle counts, so height differences never reject a target.
                // Example: a player 10 ahead and 10 to the side is at 45 degrees and passes either
                // cone; one 10 ahead and 20 to the side is at about 63 degrees and passes only
                // before the first lock.
                float angle = Vector3.Angle(new Vector3(transform.forward.x, 0f, transform.forward.z), new Vector3(offset.x, 0f, offset.z));
                // A candidate also needs a clear line: the raycast on mask 1024 along the full
                // offset must hit nothing.
                if (angle <= ((firstTarget) ? 85 : 60) && !Physics.Raycast(transform.position, offset.normalized, offset.magnitude, 1024)) {
                    // Keeps the nearest candidate, comparing squared distances so no square roots
                    // are needed.
                    if (target == null || (offset.sqrMagnitude < (target.transform.position + (Vector3.up * 0.5f) - transform.position).sqrMagnitude)) {
                        target = np;
                    }
                }
            }
            if (target != null) firstTarget = false;
            nextHitTargetAcquire = Time.time + targetAcquirePeriod;
        }
        // A target that died between scans is dropped, so the tracer flies straight until the next
        // scan.
        if (target != null && !target.IsAlive()) {
            target = null;
        }

        if (target != null) {
            Vector3 dir = target.transform.position + (Vector3.up *0.5f) - transform.position;
            // LookRotation of a zero vector is invalid, so the tracer does not turn when it sits
            // exactly on the aim point. It turns at most 360 degrees per second.
            if (dir != Vector3.zero)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir, Vector3.up), 360f * Time.deltaTime);
        }

        // Distance covered this frame, which also feeds the range check. Example: speed 40 at a
        // deltaTime of 0.02 gives 0.8 units.
        float distance = Time.deltaTime * adjustedSpeed;
        distanceTravelled += distance;
        transform.position += transform.forward * distance;
    }

    public override void Cast(bool doesHit, Collider[] ignore = null) {
        adjustedSpeed = speed;
        // Ignores collisions with every collider on the shooter and its children, so the tracer
        // doesn't hit its own shooter at launch.
        foreach (Collider shooterCollider in shooter.GetComponentsInChildren<Collider>()) {
            Physics.IgnoreCollision(GetComponent<Collider>(), shooterCollider);
        }
        this.doesHit = doesHit;
    }
} 
