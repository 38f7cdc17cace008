/*
 * A grid pickup at (xInd, zInd) that SetState makes hidden, XP or health. When a collider of a
 * living player owned by this client stays in its trigger, the pickup is collected. A collider
 * tagged Magnet collects it only if nothing on magnetOccludeMask lies along the horizontal line
 * between them; any other collider collects it directly. Collecting sends a PickUpXp RPC to the
 * master client and hides the pickup locally. Health is added on this client. Each time the pickup
 * is enabled, its OffMeshLink connects to the nearest other pickup that can be reached straight
 * along the navmesh, and the two register a link. Disabling it breaks those links so that linked
 * pickups relink elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class PickupXP : MonoBehaviour {
    [SerializeField]
    private LayerMask magnetOccludeMask;
    [SerializeField]
    private GameObject xpContents;
    [SerializeField]
    private GameObject healthContents;
    [SerializeField]
    private OffMeshLink offMeshLink;

    /// <summary>
    /// Grid indices sent with every PickUpXp RPC so the arena can tell which pickup was taken.
    /// </summary>
    public int xInd;
    public int zInd;
    private Arena parentArena;
    private Vector3 fullScale;

    [HideInInspector]
    public State state;

    public enum State {
        OFF,
        XP,
        HEALTH
    }

    /// <summary>
    /// The pickups whose OffMeshLink ends at this one. They are told to relink when this pickup is
    /// disabled.
    /// </summary>
    private List<PickupXP> linkedPickups = new List<PickupXP>();

    /// <summary>
    /// OFF deactivates the whole object, which runs OnDisable. XP and HEALTH activate it, which
    /// runs OnEnable, and show only the matching contents.
    /// </summary>
    public void SetState(State state) {
        this.state = state;
        switch (state) {
            case State.OFF:
                gameObject.SetActive(false);
                break;
            case State.XP:
                gameObject.SetActive(true);
                xpContents.SetActive(true);
                healthContents.SetActive(false);
                break;
            case State.HEALTH:
                gameObject.SetActive(true);
                xpContents.SetActive(false);
                healthContents.SetActive(true);
                break;
        }
    }

    void Start() {
        parentArena = GetComponentInParent<Arena>();
        fullScale = Vector3.one;
    }

    void Update() {
        // Lerps the scale toward one at 15 times deltaTime, growing the pickup back after
        // OnDisable flattened it.
        if (transform.localScale != fullScale) {
            transform.localScale = Vector3.Lerp(transform.localScale, fullScale, 15f * Time.deltaTime);
        }
    }

    private void OnTriggerStay(Collider c) {
        NetworkedPlayer np = c.gameObject.GetComponentInParent<NetworkedPlayer>();

        // Only the client that owns the player's view acts, so each touch sends a single request.
        if (np != null && np.photonView != null && np.photonView.isMine &&  np.IsAlive()) {
            if (c.tag.Equals("Magnet")) {
                if (state == State.XP) {
                    // Height is removed, so slopes don't lengthen the occlusion ray. The ray
                    // starts 0.5 units up.
                    Vector3 diff = c.transform.position - transform.position;
                    diff.y = 0f;
                    if (!Physics.Raycast(transform.position + Vector3.up * 0.5f, diff, diff.magnitude, magnetOccludeMask)) {
                        // The arguments are the grid indices, the local player, the AI ID, the XP
                        // amount, the player's view ID and a flag that the magnet collected it.
                        // The XP amount is 10 times XpMultiplier, truncated: a multiplier of 1.5
                        // gives 15.
                        parentArena.photonView.RPC("PickUpXp", PhotonTargets.MasterClient, xInd, zInd, PhotonNetwork.player, np.AiPhotonViewId(), (int)(10f * np.XpMultiplier()), np.photonView.viewID, true);
                        // Hidden at once locally, so OnTriggerStay can't send another request
                        // before the master responds.
                        gameObject.SetActive(false);
                    }
                } else if (state == State.HEALTH) {
                    Vector3 diff = c.transform.position - transform.position;
                    diff.y = 0f;
                    if (!Physics.Raycast(transform.position + Vector3.up * 0.5f, diff, diff.magnitude, magnetOccludeMask)) {
                        // Health is added on this client for a quarter step. The RPC then reports
                        // zero XP.
                        np.AddHealth(0.25f);

                        parentArena.photonView.RPC("PickUpXp", PhotonTargets.MasterClient, xInd, zInd, PhotonNetwork.player, np.AiPhotonViewId(), 0, np.photonView.viewID, true);
                        gameObject.SetActive(false);
                    }
                }
            } else {
                switch (state) {
                    case State.XP:
                        np.photonView.RPC("ShowVisualEffect", PhotonTargets.All, (int)NetworkedPlayer.VisualEffectType.XP);
                        parentArena.photonView.RPC("PickUpXp", PhotonTargets.MasterClient, xInd, zInd, PhotonNetwork.player, np.AiPhotonViewId(), (int)(10f * np.XpMultiplier()), np.photonView.viewID, false);
                        break;
                    case State.HEALTH:
                        np.photonView.RPC("ShowVisualEffect", PhotonTargets.All, (int)NetworkedPlayer.VisualEffectType.Health);
                        np.AddHealth(0.25f);
                        parentArena.photonView.RPC("PickUpXp", PhotonTargets.MasterClient, xInd, zInd, PhotonNetwork.player, np.AiPhotonViewId(), 0, np.photonView.viewID, false);
                        break;
                }
                // Each direct pickup plays its effect on every client, reports to the master with
                // the magnet flag false, and then hides itself.
                gameObject.SetActive(false);
            }
        }
    }

    private void OnDisable() {
        // Flattens the pickup to (0, 1, 0), so the next enable grows it back in width.
        transform.localScale = Vector3.up;
        offMeshLink.activated = false;
        // Each pickup linked here is told to drop this one as its endpoint.
        foreach (PickupXP pickup in linkedPickups) {
            pickup.UnLink(this);
        }
    }

    private void OnEnable() {
        PickupXP closestPickup = null;
        float closestDistance = float.PositiveInfinity;
        // Searches a sphere of radius 100 for colliders on this object's own layer only.
        foreach (Collider col in Physics.OverlapSphere(transform.position, 10f * 10f, 1 << gameObject.layer)) {
            if (col.gameObject == gameObject) continue;
            PickupXP pickup = col.GetComponent<PickupXP>();
            NavMeshHit hit;
            // NavMesh.Raycast returns false when the straight line is unobstructed on any area.
            // Pickups already linked to this one are skipped, so two pickups don't link to each
            // other both ways.
            if (pickup != null && !linkedPickups.Contains(pickup) && !NavMesh.Raycast(transform.position, pickup.transform.position, out hit, -1)) {
                float dist = Vector3.Distance(transform.position, pickup.transform.position);
                if (dist < closestDistance) {
                    closestPickup = pickup;
                    closestDistance = dist;
                }
            }
        }
        if (closestPickup != null) {
            // Registers this pickup on its endpoint, so the endpoint can call UnLink on it when it
            // is disabled.
            closestPickup.Link(this);
            offMeshLink.endTransform = closestPickup.transform;
            offMeshLink.activated = true;
        }
    }

    public void Link(PickupXP pickup) {
        // Ignores duplicates, so a pickup is in the list at most once.
        if (!linkedPickups.Contains(pickup)) {
            linkedPickups.Add(pickup);
        }
    }

    public void UnLink(PickupXP pickup) {
        linkedPickups.Remove(pickup);
        // If the lost pickup was this link's endpoint, the link is turned off and OnEnable
        // searches again for the nearest reachable pickup.
        if (offMeshLink.activated && offMeshLink.endTransform == pickup.transform) {
            offMeshLink.activated = false;
            OnEnable();
        }
    }
}
