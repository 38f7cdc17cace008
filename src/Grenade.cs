/*
 * Simulates a thrown grenade on its owner's client and mirrors it on other clients through Photon.
 * The owner runs the physics, times the fuse, plays bounce sounds and triggers the water splash
 * once. When the fuse ends, the owner applies area damage and destroys the grenade over the
 * network. Other clients keep the body kinematic and ease it toward the pose streamed by
 * OnPhotonSerializeView.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Grenade : Photon.MonoBehaviour
{
    [SerializeField]
    float damageRadius;
    [SerializeField]
    AnimationCurve damageFalloffCurve;
    [SerializeField]
    float maxDamage;
    [SerializeField]
    float minDamage;
    [SerializeField]
    Rigidbody rigidbody;

    NetworkedPlayer thrower;

    bool synced = false;
    Vector3 syncedPosition;
    Quaternion syncedRotation;

    /// <summary>
    /// Infinity until Throw starts the fuse. Bounce sounds play only once it is finite.
    /// </summary>
    float explodeTime = Mathf.Infinity;
    float lastBounce = 0f;

    bool splashed = false;

    private void Start()
    {
        // Remote copies do not simulate, so their physics cannot fight the streamed pose.
        if (!photonView.isMine)
        {
            rigidbody.isKinematic = true;
        }
    }

    private void Update()
    {
        if (!photonView.isMine)
        {
            // At 60 fps, 10 * deltaTime closes about 17% of the remaining gap each frame.
            transform.position = Vector3.Lerp(transform.position, syncedPosition, 10 * Time.deltaTime);
            transform.rotation = Quaternion.Slerp(transform.rotation, syncedRotation, 10 * Time.deltaTime);
        }
    }

    public void Throw(Vector3 position, Vector3 velocity, NetworkedPlayer thrower)
    {
        // Only the owner throws, so calls on remote copies are ignored.
        if (!photonView.isMine) return;

        transform.position = position;
        transform.rotation = Random.rotation;
        rigidbody.velocity = velocity;
        splashed = false;
        this.thrower = thrower;

        // Disable any collision between the thrower's colliders and grenades
        foreach (Collider thrower_col in thrower.colliders)
        {
            foreach (Collider grenade_col in GetComponentsInChildren<Collider>())
            {
                Physics.IgnoreCollision(thrower_col, grenade_col);
            }
        }

        StartCoroutine(WaitThenExplode(1.6f));
        photonView.RPC("PlayThrowSound", PhotonTargets.All, transform.position);
    }

    IEnumerator WaitThenExplode(float waitTime)
    {
        explodeTime = Time.time + waitTime;
        yield return new WaitForSeconds(waitTime);

        // Do damage and particle effects for all clients
        Arena.Current().photonView.RPC(
            "DoGrenadeEffect",
            PhotonTargets.All,
            transform.position);

        // Collider dicitonary get/cache
        ColliderDictionaryManager cdm = ColliderDictionaryManager.Instance;

        // Handle damage
        List<NetworkedPlayer> hitPlayers = new List<NetworkedPlayer>();
        // Only colliders on the Players layer are tested. hitPlayers makes sure a player with
        // several colliders is hit once.
        foreach (Collider col in Physics.OverlapSphere(transform.position, damageRadius, 1 << LayerMask.NameToLayer("Players")))
        {
            NetworkedPlayer player;

            if (!cdm.TryGet<NetworkedPlayer>(col, out player)
                || player == null
                || hitPlayers.Contains(player)) continue;

            hitPlayers.Add(player);

            // The curve is evaluated at the player's distance from the centre as a fraction of the
            // radius, and that value interpolates from minDamage to maxDamage. Example: radius 5
            // and distance 2.5 give 0.5. If the curve returns 0.5 there and the damage range is 10
            // to 100, damage is 55, or 27.5 when the thrower is hit.
            float damage = Mathf.Lerp(minDamage, maxDamage, damageFalloffCurve.Evaluate(Mathf.InverseLerp(0, damageRadius, Vector3.Distance(transform.position, player.transform.position))));
            
            if (player == thrower)
            {
                damage *= 0.5f;
            }

            // Mission hits are reported only on the thrower's own client.
            if (thrower == NetworkedPlayer.myPlayer)
            {
                MissionsManager.Instance().HitPlayer(player.photonView.owner != null ? player.photonView.owner : PhotonNetwork.masterClient, player.AiPhotonViewId(), MissionGoal.GRENADE_KILLS);
            }
            // Teammates are spared, but the thrower is always damaged by their own grenade.
            if (!thrower.IsTeammate(player) || thrower == player)
            {
                // The hit is sent to the target's owner, or to the master client when the view has
                // no owner.
                player.photonView.RPC(
                        "HitCheck",
                        player.photonView.owner != null ? player.photonView.owner : PhotonNetwork.masterClient,
                        damage,
                        transform.position,
                        (player.transform.position - transform.position).normalized,
                        thrower.photonView.viewID,
                        thrower.AiPhotonViewId(),
                        0d,
                        PhotonNetwork.time
                    );
            }
        }

        PhotonNetwork.Destroy(gameObject);
    }

    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Writing and reading must use the same order: position, then rotation.
        if (stream.isWriting)
        {
            syncedPosition = transform.position;
            syncedRotation = transform.rotation;

            stream.SendNext(syncedPosition);
            stream.SendNext(syncedRotation);
        }
        else
        {
            syncedPosition = (Vector3)stream.ReceiveNext();
            syncedRotation = (Quaternion)stream.ReceiveNext();
            // The first received pose is applied at once, so a new remote copy does not slide in
            // from its spawn point. Later poses are eased in by Update.
            if (!synced)
            {
                transform.position = syncedPosition;
                transform.rotation = syncedRotation;
                synced = true;
            }
        }
    }

    private void OnCollisionEnter(Collision c)
    {
        // Logic and sound is done by the owner and communicated via RPC
        if (!photonView.isMine) return;

        // A bounce sound needs a started fuse, more than 0.5 seconds left before the explosion,
        // and more than 0.05 seconds since the last bounce sound.
        if (explodeTime != Mathf.Infinity
            && (explodeTime - Time.time) > 0.5f
            && (Time.time - lastBounce) > 0.05f)
        {
            if (c.relativeVelocity.magnitude > 1f)
            {
                // Volume maps impact speed 1 to 2 onto 0 to 1. A speed of 1.5 gives 0.5, and any
                // speed of 2 or more plays at full volume.
                photonView.RPC("PlayBounceSound", PhotonTargets.All, transform.position, Mathf.InverseLerp(1,2,c.relativeVelocity.magnitude));
                lastBounce = Time.time;
            }
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        // Handled by owner
        if (!photonView.isMine) return;

        // Throw resets splashed, so each throw splashes at most once.
        if (!splashed && other.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            Arena.Current().photonView.RPC(
                "DoGrenadeSplash",
                PhotonTargets.All,
                transform.position);
            splashed = true;
        }
    }

    [PunRPC]
    protected void PlayBounceSound(Vector3 position, float volume)
    {
        SoundManager.PlaySoundAt(GameSound.Gameplay_Grenade_Bounce, position, volume);
    }

    [PunRPC]
    protected void PlayThrowSound(Vector3 position)
    {
        SoundManager.PlaySoundAt(GameSound.Gameplay_Grenade_Throw, position, 1f);
    }
}
