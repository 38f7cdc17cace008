using UnityEngine;

/// <summary>
/// A bot's decisions, run on the master client only. AIPlayer moves, aims and fires; this picks
/// whom to fight and where to go: the nearest enemy in sight, a pickup the bot needs, or the next
/// wander node inside the safe zone.
/// </summary>
public class AIController : MonoBehaviour
{
    [HideInInspector]
    public NetworkedPlayer target;

    [SerializeField]
    private float sightRange = 20f;
    [SerializeField]
    private float pickupRange = 12f;
    [SerializeField]
    private float berzerkDuration = 8f;

    private AIPlayer aiPlayer;
    private Transform wanderNode;
    private WorldPickup pickupGoal;
    private WorldPickup lastPickupTried;
    private float berzerkUntil;
    private float nextThink;
    private float strafeSide = 1f;

    private void Awake()
    {
        aiPlayer = GetComponent<AIPlayer>();
    }

    private void Update()
    {
        if (!aiPlayer.hasSpawned || !aiPlayer.IsAlive() || Time.time < nextThink)
        {
            return;
        }
        // Decisions are spread over 0.25–0.5 s so many bots don't all think on one frame.
        nextThink = Time.time + Random.Range(0.25f, 0.5f);

        if (aiPlayer.ShouldHeal())
        {
            aiPlayer.UseHealthPack();
        }

        // A dead target is dropped, and so is one out of sight unless the bot is berserk.
        bool berzerk = Time.time < berzerkUntil;
        if (target != null && (!target.IsAlive() || (!berzerk && !InRange(target.transform, sightRange))))
        {
            target = null;
        }
        if (target == null)
        {
            NetworkedPlayer nearest = aiPlayer.GetNearestEnemy();
            if (nearest != null && (berzerk || InRange(nearest.transform, sightRange)))
            {
                SetTarget(nearest);
            }
        }

        if (target != null)
        {
            Chase();
        }
        else if (!SeekPickup())
        {
            Wander();
        }
    }

    bool InRange(Transform other, float range)
    {
        return (other.position - transform.position).sqrMagnitude <= range * range;
    }

    /// <summary>
    /// Closes in to half the sight range, then sidesteps around the target, changing side now and
    /// then.
    /// </summary>
    void Chase()
    {
        Vector3 toTarget = target.transform.position - transform.position;
        if (!InRange(target.transform, sightRange * 0.5f))
        {
            aiPlayer.SetDestination(target.transform.position);
            return;
        }
        if (Random.value < 0.2f)
        {
            strafeSide = -strafeSide;
        }
        aiPlayer.SetDestination(transform.position + Quaternion.Euler(0f, 90f * strafeSide, 0f) * toTarget.normalized * 3f);
    }

    bool Wants(WorldPickup pickup)
    {
        if (pickup is GunPickup)
            return aiPlayer.NeedsGunType(((GunPickup)pickup).GetGunType());
        if (pickup is CratePickup)
            return aiPlayer.NeedsGunFromCrate((CratePickup)pickup);
        if (pickup is HealthPickup)
            return aiPlayer.HasHealthPackSpace();
        if (pickup is GrenadePickup)
            return aiPlayer.HasGrenadeSpace();
        // Ammo is taken by walking over it, for a gun the bot carries.
        if (pickup is AmmoPickup)
            return !aiPlayer.NeedsGunType(((AmmoPickup)pickup).ammoType);
        return false;
    }

    /// <summary>
    /// Walks to the nearest wanted pickup in range and asks the master for it on arrival.
    /// </summary>
    bool SeekPickup()
    {
        if (pickupGoal != null && (pickupGoal.IsHidden() || !Wants(pickupGoal)))
        {
            pickupGoal = null;
        }
        if (pickupGoal == null)
        {
            float best = Mathf.Infinity;
            WorldPickup pickup;
            foreach (Collider c in Physics.OverlapSphere(transform.position, pickupRange))
            {
                if (Arena.TryGetWorldPickupFromCollider(c, out pickup) && pickup != null && pickup != lastPickupTried &&
                    !pickup.IsHidden() && (pickup.transform.position - transform.position).sqrMagnitude < best && Wants(pickup))
                {
                    pickupGoal = pickup;
                    best = (pickup.transform.position - transform.position).sqrMagnitude;
                }
            }
            if (pickupGoal == null)
            {
                return false;
            }
        }

        if (!InRange(pickupGoal.transform, 1.5f))
        {
            aiPlayer.SetDestination(pickupGoal.transform.position);
            return true;
        }

        CratePickup crate = pickupGoal as CratePickup;
        if (crate != null)
        {
            foreach (WorldPickup item in crate.contents.ToArray())
            {
                if (item is GunPickup && Wants(item))
                {
                    item.photonView.RPC("PickUp", PhotonTargets.MasterClient, aiPlayer.photonView.viewID);
                }
            }
        }
        else if (!(pickupGoal is AmmoPickup))
        {
            pickupGoal.photonView.RPC("PickUp", PhotonTargets.MasterClient, aiPlayer.photonView.viewID);
        }
        // A pickup that is still there after a try (ammo at its limit, say) is not chased again.
        lastPickupTried = pickupGoal;
        pickupGoal = null;
        return true;
    }

    /// <summary>
    /// Follows the arena's wander loop, using only nodes inside the safe zone when any are.
    /// </summary>
    void Wander()
    {
        AIWanderLoop loop = Arena.Current().AiWanderLoop();
        if (loop == null)
        {
            return;
        }
        if (wanderNode == null || !PlayAreaWall.IsInArea(wanderNode.position, true))
        {
            wanderNode = loop.NearestNode(transform.position, true);
            if (wanderNode == null)
            {
                wanderNode = loop.NearestNode(transform.position);
            }
        }
        else if (Vector2.Distance(new Vector2(wanderNode.position.x, wanderNode.position.z), new Vector2(transform.position.x, transform.position.z)) < 2f)
        {
            Transform next = loop.NextNode(wanderNode, true);
            if (next != null)
            {
                wanderNode = next;
            }
        }
        if (wanderNode != null)
        {
            aiPlayer.SetDestination(wanderNode.position);
        }
        else
        {
            aiPlayer.SetDestination(PlayAreaWall.playZoneCenter);
        }
    }

    /// <summary>
    /// A new target resets the aim, and the bot's teammates hear of it.
    /// </summary>
    void SetTarget(NetworkedPlayer newTarget)
    {
        target = newTarget;
        pickupGoal = null;
        aiPlayer.ZeroSmoothedTarget();
        aiPlayer.PauseFiring();
        foreach (NetworkedPlayer p in MatchManager.Instance().NetworkedPlayers())
        {
            if (p is AIPlayer && p != aiPlayer && p.IsAlive() && aiPlayer.IsTeammate(p))
            {
                ((AIPlayer)p).InformOfAttackingTeammate(newTarget);
            }
        }
    }

    /// <summary>
    /// A hit turns the bot on its shooter, berserk; teammates' shots are ignored.
    /// </summary>
    public void Hit(NetworkedPlayer shooter)
    {
        if (shooter == aiPlayer || aiPlayer.IsTeammate(shooter) || !shooter.IsAlive())
        {
            return;
        }
        if (target != shooter)
        {
            SetTarget(shooter);
        }
        Berzerk();
        aiPlayer.stutterStepMultiplier = 0.5f;
    }

    /// <summary>
    /// For a while the target is kept and chased however far it goes.
    /// </summary>
    public void Berzerk()
    {
        berzerkUntil = Time.time + berzerkDuration;
        nextThink = 0f;
    }

    public void Die()
    {
        target = null;
        pickupGoal = null;
        wanderNode = null;
        berzerkUntil = 0f;
    }

    public void TeammateHit(NetworkedPlayer attacker)
    {
        TeammateAttacking(attacker);
    }

    /// <summary>
    /// A bot with nothing to fight joins its teammate's fight.
    /// </summary>
    public void TeammateAttacking(NetworkedPlayer enemy)
    {
        if (enabled && target == null && enemy != null && enemy != aiPlayer && enemy.IsAlive() && !aiPlayer.IsTeammate(enemy))
        {
            SetTarget(enemy);
        }
    }
}
