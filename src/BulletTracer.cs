/*
 * Drives a pooled bullet tracer. Init resets it when it is taken from the pool. Cast fires a
 * raycast that applies player or hologram hits at once and fixes where the tracer will stop.
 * Update then moves the visible tracer forward until it passes its range or crosses that stop
 * point. Destroy jobs started in Init and Update run WaitThenDestroy, which clears trails and
 * particles and hands the object back to ObjectPoolManager. Cast writes hitPlayer, explosionPoint,
 * endPlane and doesRender, and Update reads them, so the tracer only moves once Cast has run after
 * Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletTracer : MonoBehaviour
{
    public enum BulletType
    {
        BASIC,
        SEEKING,
        BASIC_EXPLOSIVE,
        SEEKING_EXPLOSIVE,
        BASIC_PIERCING,
        SEEKING_PIERCING,
        BASIC_EXPLOSIVE_PIERCING,
        SEEKING_EXPLOSIVE_PIERCING
    };

    [SerializeField]
    protected float speed = 1f;
    [SerializeField]
    protected float timeToLive = 3f;
    [SerializeField]
    protected GameSound hitSound = GameSound.Gameplay_Player_Hurt;
    [SerializeField]
    private LayerMask layerMask;
    [SerializeField]
    protected GameObject destroyEffect;

    // Note, these are not all used with all bullet types
    [HideInInspector]
    public NetworkedPlayer shooter;
    [HideInInspector]
    public float range;
    [HideInInspector]
    public float damage;
    [SerializeField]
    private Animator animator;
    /// <summary>
    /// Travel speed per second: zero after Init, speed after Cast, cut to a fifth on ranging out,
    /// and zero once the stop plane is reached.
    /// </summary>
    protected float adjustedSpeed;
    /// <summary>
    /// True from Init until WaitThenDestroy returns the object to the pool, so only the first
    /// destroy job to finish does the return.
    /// </summary>
    private bool inUse = false;
    /// <summary>
    /// Set once the tracer passes range, so the fizzle runs once and a later stop at the plane
    /// skips the impact effects.
    /// </summary>
    private bool rangedOut = false;
    [SerializeField]
    private Vector3 defaultLocalScale;
    [SerializeField]
    private GameObject basicEffect;
    [SerializeField]
    private GameObject rangeEndEffect;
	[SerializeField]
	private TrailRenderer trailRenderer;
    [SerializeField]
    private Gradient regularGradient;
    [SerializeField]
    private Gradient silencedGradient;

    [HideInInspector]
    public Gun.GunDescriptor gunDescriptor;
    [HideInInspector]
    public bool silenced;

    private TrailRenderer[] _trailRenderers;
    /// <summary>
    /// This and the arrays below are fetched on first use and then cached, so components added
    /// afterwards are not seen. The basic and range-end variants search only under their own effect
    /// objects.
    /// </summary>
    private TrailRenderer[] trailRenderers
    {
        get
        {
            if (_trailRenderers == null)
            {
                _trailRenderers = GetComponentsInChildren<TrailRenderer>();
            }
            return _trailRenderers;
        }
    }

    private TrailRenderer[] _basicTrailRenderers;
    private TrailRenderer[] basicTrailRenderers
    {
        get
        {
            if (_basicTrailRenderers == null)
            {
                _basicTrailRenderers = basicEffect.GetComponentsInChildren<TrailRenderer>();
            }
            return _basicTrailRenderers;
        }
    }

    private TrailRenderer[] _rangeTrailRenderers;
    private TrailRenderer[] rangeTrailRenderers
    {
        get
        {
            if (_rangeTrailRenderers == null)
            {
                _rangeTrailRenderers = rangeEndEffect.GetComponentsInChildren<TrailRenderer>();
            }
            return _rangeTrailRenderers;
        }
    }

    private ParticleSystem[] _particleSystems;
    private ParticleSystem[] particleSystems
    {
        get
        {
            if (_particleSystems == null)
            {
                _particleSystems = GetComponentsInChildren<ParticleSystem>();
            }
            return _particleSystems;
        }
    }

    private ParticleSystem[] _basicParticleSystems;
    private ParticleSystem[] basicParticleSystems
    {
        get
        {
            if (_basicParticleSystems == null)
            {
                _basicParticleSystems = basicEffect.GetComponentsInChildren<ParticleSystem>();
            }
            return _basicParticleSystems;
        }
    }

    private ParticleSystem[] _rangeParticleSystems;
    private ParticleSystem[] rangeParticleSystems
    {
        get
        {
            if (_rangeParticleSystems == null)
            {
                _rangeParticleSystems = rangeEndEffect.GetComponentsInChildren<ParticleSystem>();
            }
            return _rangeParticleSystems;
        }
    }


    /// <summary>
    /// Reset by Init, set by Cast when the ray reaches another networked player, and read by Update
    /// to play the hit sound on impact.
    /// </summary>
    private bool hitPlayer = false;

    /// <summary>
    /// Plane through the stop point whose normal points along the shot; Update stops the tracer
    /// when its next step would land in front of it.
    /// </summary>
    private Plane endPlane;
    private Vector3 towardTarget;
    private Quaternion steerToward;
    protected float distanceTravelled;
    private int firstFrame;
    private NetworkedPlayer seekTarget;
    private float nextTargetAcquire;
    /// <summary>
    /// Slot 0 holds the fallback destroy started in Init, and slot 1 holds the one started on
    /// range-out or impact; WaitThenDestroy kills and clears every slot once it returns the object.
    /// </summary>
    protected Job[] destroyJobs = new Job[3];
    private Vector3 explosionPoint = Vector3.zero;
    private bool doesHit = false;    // If true, cast will perform collision tests, otherwise it will just render
    private bool doesRender = true; // Calculated on cast based on render culling

    protected virtual void Start ()
    {
    }

    public virtual void Init()
    {
        // Per-shot state is reset here for reuse from the pool. Speed stays zero until Cast, and
        // the three-second job returns the tracer even if it never reaches an end.
        this.distanceTravelled = 0f;
        this.adjustedSpeed = 0f;
        this.hitPlayer = false;
        this.destroyJobs[0] = new Job(WaitThenDestroy(3f, false), true);

        inUse = true;
        rangedOut = false;
        basicEffect.SetActive(true);
        foreach (TrailRenderer rend in basicTrailRenderers)
        {
            rend.enabled = true;
        }
        foreach (ParticleSystem part in basicParticleSystems)
        {
            part.Play();
        }

        rangeEndEffect.SetActive(false);
        if (silenced)
        {
            trailRenderer.colorGradient = silencedGradient;
        }
        else
        {
            trailRenderer.colorGradient = regularGradient;
        }

		trailRenderer.widthMultiplier = 0f;

        this.animator.SetTrigger("idle");
	}

    protected virtual void Update ()
    {
        // The step is computed before any branch so the plane test can look one frame ahead.
        // Example: adjustedSpeed 50 at 0.02 seconds per frame gives a 1 unit step and adds 1 to
        // distanceTravelled.
        Vector3 distance = transform.forward * Time.deltaTime * adjustedSpeed;
        distanceTravelled += (Time.deltaTime * adjustedSpeed);

        // Range-out is checked before the plane. The first frame that distanceTravelled exceeds
        // range starts a 0.2 second destroy that leaves particles running, fires the fizzle
        // trigger and cuts speed to 20%, for example from 50 to 10 units per second.
        if (adjustedSpeed != 0f && distanceTravelled > range && !rangedOut)
        {
            this.destroyJobs[1] = new Job(WaitThenDestroy(0.2f, false), true);
            animator.SetTrigger("fizzle");
            rangedOut = true;
            adjustedSpeed *= 0.2f;

            if (doesRender)
            {
                rangeEndEffect.SetActive(true);
                foreach (ParticleSystem part in rangeParticleSystems)
                {
                    part.Play();
                }
            }
        }
        else if (adjustedSpeed != 0f && endPlane.GetSide(transform.position + distance))
        {
            adjustedSpeed = 0f;
            if (rangeEndEffect.activeSelf)
            {
                foreach (ParticleSystem part in rangeParticleSystems)
                {
                    part.Stop();
                }
            }

            if (!rangedOut)
            {
                transform.position = explosionPoint;

                this.destroyJobs[1] = new Job(WaitThenDestroy(timeToLive, true), true);

                if (hitPlayer)
                {
                    SoundManager.PlaySoundAt(hitSound, explosionPoint);
                }

                if (destroyEffect != null)
                {
                    GameObject effect = ObjectPoolManager.CreatePooled(destroyEffect, explosionPoint, transform.rotation);
                    if (effect != null)
                    {
                        ImpactEffect impact = effect.GetComponent<ImpactEffect>();
                        if (impact != null)
                        {
                            // The impact effect is told whether the shot passed the render cull
                            // test in Cast.
                            impact.Impact(doesRender);
                        }
                    }
                }
            }
        }
        else
        {
            transform.position = transform.position + distance;
        }
	}

    /// <summary>
    /// Picks the nearest other player within 30 degrees of the tracer's heading, measured on the
    /// horizontal plane, who is closer than the distance the tracer has left. Example: range 20
    /// with 5 travelled accepts players under 15 units away; with no match, seekTarget becomes
    /// null.
    /// </summary>
    private void AcquireTarget()
    {
        NetworkedPlayer acquired = null;
        float closestDistance = Mathf.Infinity;
        foreach (NetworkedPlayer player in MatchManager.Instance().NetworkedPlayers())
        {
            if (player == shooter || player == null)
            {
                continue;
            }

            Vector3 toTarget = player.transform.position - transform.position;
            toTarget.y = 0; // Ignore height
            if (Vector3.Angle(transform.forward, toTarget) > 30f)
            {
                continue; // Outside of lock cone
            }

            // if within distance of bullet current max distance
            if (toTarget.magnitude < range - distanceTravelled && toTarget.magnitude < closestDistance)
            {
                acquired = player;
                closestDistance = toTarget.magnitude;
            }
        }
        seekTarget = acquired;
    }

    /// <summary>
    /// Sorts hits by ascending distance, so the first usable hit in Cast's loop is also the
    /// nearest.
    /// </summary>
    private static System.Comparison<RaycastHit> CompareRayHitDistance =
        delegate (RaycastHit h1, RaycastHit h2)
        {
            if (h1.distance < h2.distance)
            {
                return -1;
            }
            else if (h1.distance > h2.distance)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        };

    /// <summary>
    /// hitResultsList and hitResultsSortList are buffers owned by the caller and reused across
    /// shots, and the raycast fills at most hitResultsList.Length entries. Passing doesHit as false
    /// sets up the same path and end point but skips player and hologram hits.
    /// </summary>
    public virtual void Cast(bool doesHit, RaycastHit[] hitResultsList, List<RaycastHit> hitResultsSortList, Collider[] ignore = null)
    {
        this.doesHit = doesHit;
        this.doesRender = true;

        rangedOut = false;
        this.adjustedSpeed = this.speed;

        // The ray starts half a unit behind the tracer, and hit.distance is measured from that
        // origin. It reaches 2 units past range, so a surface just beyond range still sets the
        // stop point, but hits there report no damage.
        int hitCount = Physics.RaycastNonAlloc(transform.position - transform.forward * 0.5f, transform.forward, hitResultsList, range + 2f, layerMask);
        hitResultsSortList.Clear();
        for (int i = 0; i < hitCount; ++i)
        {
            hitResultsSortList.Add(hitResultsList[i]);
        }

        // Sort hits by distance
        hitResultsSortList.Sort(CompareRayHitDistance);

        // When no usable hit is found, the stop plane sits 100 units ahead along the shot.
        explosionPoint = transform.position + transform.forward * 100f;
        endPlane = new Plane(transform.forward, explosionPoint);

        // Only the first hit that is neither in ignore nor the shooter counts. It sets the stop
        // point and ends the loop, so any collider, player or not, blocks the ray.
        for (int i = 0; i < hitResultsSortList.Count; ++i)
        {
            RaycastHit hit = hitResultsSortList[i];

            bool ignoreCollider = false;
            if (ignore != null && ignore.Length > 0)
            {
                for (int j = 0; j < ignore.Length; ++j)
                {
                    if (ignore[j] == hit.collider)
                    {
                        ignoreCollider = true;
                        break;
                    }
                }
            }

            if (ignoreCollider)
            {
                continue;
            }

            NetworkedPlayer hitNetworkedPlayer;
            // A collider with no registered player leaves hitNetworkedPlayer null, which sends the
            // hit to the hologram branch.
            if (!ColliderDictionaryManager.Instance.TryGet(hit.collider, out hitNetworkedPlayer))
            {
                hitNetworkedPlayer = null;
            }

            if (hitNetworkedPlayer != null && hitNetworkedPlayer == this.shooter)
            {
                continue; // Ignore collide with shooter
            }

            if (this.doesHit)
            {
                // Damage needs both players to have a PhotonView; a player without one falls
                // through to the hologram check instead.
                if (hitNetworkedPlayer != null && hitNetworkedPlayer != this.shooter && hitNetworkedPlayer.photonView != null && this.shooter != null && this.shooter.photonView != null)
                {
                    this.hitPlayer = true;
                    // Player hits between range and range + 2 still set hitPlayer and the stop
                    // point, but report nothing.
                    if (hit.distance < range)
                    {
                        // The goal stays pistol when there is no gun descriptor or when its type
                        // matches none of the cases below.
                        MissionGoal goal = MissionGoal.PISTOL_KILLS;
                        if (this.gunDescriptor != null)
                        {
                            switch (this.gunDescriptor.type)
                            {
                                case Gun.Type.PISTOL:
                                    goal = MissionGoal.PISTOL_KILLS;
                                    break;
                                case Gun.Type.SMG:
                                    goal = MissionGoal.SMG_KILLS;
                                    break;
                                case Gun.Type.SHOTGUN:
                                    goal = MissionGoal.SHOTGUN_KILLS;
                                    break;
                                case Gun.Type.RIFLE:
                                    goal = MissionGoal.RIFLE_KILLS;
                                    break;
                            }
                        }
                        // Only shots fired by the local player update missions.
                        if (this.shooter == NetworkedPlayer.myPlayer)
                        {
                            MissionsManager.Instance().HitPlayer(hitNetworkedPlayer.photonView.owner != null ? hitNetworkedPlayer.photonView.owner : PhotonNetwork.masterClient, hitNetworkedPlayer.AiPhotonViewId(), goal);
                        }
                        if (!this.shooter.IsTeammate(hitNetworkedPlayer))
                        {
                            // HitCheck runs on the owner of the target's view, or on the master
                            // client when the view has no owner. Teammates are skipped here but
                            // still reach the command flush below.
                            hitNetworkedPlayer.photonView.RPC("HitCheck", hitNetworkedPlayer.photonView.owner != null ? hitNetworkedPlayer.photonView.owner : PhotonNetwork.masterClient, damage, transform.position, transform.forward, shooter.photonView.viewID, shooter.AiPhotonViewId(), 0d, PhotonNetwork.time);
                        }
                        // Force immediate command send, vs batched
                        PhotonNetwork.SendOutgoingCommands();
                    }
                }
                else
                {
                    // A hologram is found on the collider's object or any of its parents, and it
                    // only takes hits inside range.
                    HologramEnemy hologram = hit.collider.gameObject.GetComponentInParent<HologramEnemy>();
                    if (hologram != null && hit.distance < range)
                    {
                        hologram.Hit();
                    }
                }
            }
            explosionPoint = hit.point;
            endPlane = new Plane(transform.forward, hit.point);
            break;
        }

        // Check render cull
        if (PlayAreaWall.Instance().ArCullTest(transform.position))
        {
            doesRender = true;
        }
        else
        {
            doesRender = false;
        }
        if (!doesRender)
        {
            foreach (TrailRenderer rend in this.basicTrailRenderers)
            {
                rend.enabled = false;
            }
            foreach (ParticleSystem part in this.basicParticleSystems)
            {
                part.Stop();
            }
        }
    }

    /// <summary>
    /// stopParticles halts emission at once on impact, while the range-out call leaves particles
    /// running through its short wait. After the wait, cleanup only happens if the tracer is still
    /// in use.
    /// </summary>
    protected IEnumerator WaitThenDestroy(float waitTime, bool stopParticles = true)
    {
        // These null checks cover a coroutine that resumes after the object has been destroyed.
        if (this == null) yield break;
        if (this.gameObject == null) yield break;

        if (stopParticles)
        {
            foreach (ParticleSystem part in particleSystems)
            {
                part.Stop();
            }
        }

        yield return new WaitForSeconds(waitTime);

        if (inUse)
        {
            foreach (ParticleSystem part in particleSystems)
            {
                if (part == null) continue;

                part.Stop();
                part.Clear();
            }
            foreach (TrailRenderer trail in trailRenderers)
            {
                if (trail == null) continue;

                trail.Clear();
                trail.enabled = false;
            }
			if (trailRenderer != null)
			{
				trailRenderer.widthMultiplier = 0f;
			}

            if (this == null) yield break;
            if (this.gameObject == null) yield break;
            // inUse is cleared only after the object goes back to the pool. Every job, including
            // the one now running, is then killed and cleared, so no job can return a tracer that
            // has been reused.
            ObjectPoolManager.DestroyPooled(this.gameObject);
            inUse = false;

            for (int i = 0; i < this.destroyJobs.Length; ++i)
            {
                if (this.destroyJobs[i] != null)
                {
                    this.destroyJobs[i].Kill();
                }
                this.destroyJobs[i] = null;
            }
        }
    }

    void OnDestroy()
    {
        this.StopAllCoroutines();
    }
}
