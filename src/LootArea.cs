/*
 * Spawns one random loot pickup of a requested kind at a navmesh point near this object, and draws
 * the area in the Unity editor. SpawnLoot first rolls a loot rarity from a weight table picked by
 * the area's own rarity, then rolls an ammo count. It then places a gun (with matching ammo unless
 * it is a pistol), a clothing item, or a consumable whose kind and ammo type are weighted by the
 * current ServerSideSettings. The gizmo methods colour a sphere of the area's radius by rarity,
 * raised 15 units above the object.
 */
using UnityEngine;
using UnityEngine.AI;

public class LootArea : MonoBehaviour
{
    public enum LootType
    {
        WEAPONS,
        CLOTHING,
        CONSUMABLES
    }

    /// <summary>
    /// Picks which weight table SpawnLoot uses to roll the rarity of spawned items. It does not set
    /// that rarity directly.
    /// </summary>
    [SerializeField] Rarity rarity;
    /// <summary>
    /// Largest horizontal distance from this object for the random spawn point, before it is
    /// snapped to the navmesh.
    /// </summary>
    [SerializeField] float radius;

    public void SpawnLoot(LootType ofType)
    {
        // Unity overloads == so that a destroyed component compares equal to null. This stops a
        // call on an area whose object has already been destroyed.
        if (this == null)
            return;

        Rarity lootRarity;
        // Each weight pairs by index with RARE, UNCOMMON, COMMON. Read as proportional weights, a
        // RARE area gives RARE 3 of every 6 rolls. The default case covers COMMON and any other
        // value, where COMMON weighs 6 of 9.5.
        switch (rarity)
        {
            case Rarity.RARE:
                lootRarity = Util.WeightedChoice(new float[] { 3.0f, 2.0f, 1.0f }, new Rarity[] { Rarity.RARE, Rarity.UNCOMMON, Rarity.COMMON });
                break;

            case Rarity.UNCOMMON:
                lootRarity = Util.WeightedChoice(new float[] { 0.5f, 3.0f, 1.0f }, new Rarity[] { Rarity.RARE, Rarity.UNCOMMON, Rarity.COMMON });
                break;

            default:
                lootRarity = Util.WeightedChoice(new float[] { 1.0f, 2.5f, 6.0f }, new Rarity[] { Rarity.RARE, Rarity.UNCOMMON, Rarity.COMMON });
                break;
        }

        // Weights 1:4:1 over 0, 1 and 2 make one ammo pickup the usual result. Only the gun branch
        // and the ammo consumable use this count.
        int ammoAmount = Util.WeightedChoice(new float[] { 1.0f, 4.0f, 1.0f }, new int[] { 0, 1, 2 });

        switch (ofType)
        {
            case LootType.WEAPONS:
                NavMeshHit navHit;
                // A random yaw and a distance from 0 to radius give a point on a flat disc, and
                // drawing the distance uniformly crowds points toward the centre. SamplePosition
                // with infinite range and area mask -1 (all areas) snaps to the nearest navmesh
                // point. If it finds none, nothing spawns.
                if (NavMesh.SamplePosition(transform.position + (Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f) * Vector3.forward * Random.Range(0.0f, radius)), out navHit, Mathf.Infinity, -1))
                {
                    GunPickup thePickup = GunPickup.CreateRandom(lootRarity);
                    if (thePickup != null)
                    {
                        // Placed half a unit above the navmesh surface with a random yaw.
                        thePickup.Drop(navHit.position + Vector3.up * 0.5f, Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f), false);

                        // Pistols get no extra ammo pickups.
                        if (thePickup.GetGunType() != Gun.Type.PISTOL)
                        {
                            for (int i = 0; i < ammoAmount; i++)
                            {
                                // Each ammo target lies on a ring 0.7 to 1.5 units around the
                                // gun's navmesh point.
                                Vector3 desiredPosition = navHit.position + Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f) * Vector3.forward * Random.Range(0.7f, 1.5f);
                                AmmoPickup ammoPickup = AmmoPickup.Create(thePickup.GetGunType());
                                // NavMesh.Raycast returns true when the straight path from the gun
                                // to the target hits a navmesh edge. When it does, that ammo is
                                // not dropped, so ammo stays on walkable ground reachable from the
                                // gun.
                                if (NavMesh.Raycast(navHit.position, desiredPosition, out navHit, -1))
                                    continue;
                                ammoPickup.Drop(desiredPosition + Vector3.up * 0.25f, Quaternion.Euler(Vector3.up * Random.Range(0.0f, 360.0f)), false);
                            }
                        }
                    }
                }
                break;

            case LootType.CLOTHING:
                if (NavMesh.SamplePosition(transform.position + (Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f) * Vector3.forward * Random.Range(0.0f, radius)), out navHit, Mathf.Infinity, -1))
                {
                    ClothingPickup clothingPickup = ClothingPickup.CreateRandom(lootRarity);
                    if (clothingPickup != null)
                        clothingPickup.Drop(navHit.position + Vector3.up * 0.5f, Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f), false);
                }
                break;

            case LootType.CONSUMABLES:
                if (NavMesh.SamplePosition(transform.position + (Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f) * Vector3.forward * Random.Range(0.0f, radius)), out navHit, Mathf.Infinity, -1))
                {
                    // The ammo, health and grenade drop rates weight choices 0, 1 and 2. The rates
                    // are read on each call, so changed settings apply to the next spawn.
                    int type = Util.WeightedChoice(new float[] { ServerSideSettings.CurrentSettings().ammoDropRate, ServerSideSettings.CurrentSettings().healthDropRate, ServerSideSettings.CurrentSettings().grenadeDropRate }, new int[] { 0, 1, 2 });
                    switch (type)
                    {
                        case 0:
                            // Only SMG, shotgun and rifle ammo can come from this branch, and one
                            // type is shared by every ammo pickup in the batch.
                            Gun.Type ammoType = Util.WeightedChoice(new float[] { ServerSideSettings.CurrentSettings().smgDropRate, ServerSideSettings.CurrentSettings().shotgunDropRate, ServerSideSettings.CurrentSettings().rifleDropRate }, new Gun.Type[] { Gun.Type.SMG, Gun.Type.SHOTGUN, Gun.Type.RIFLE });
                            for (int i = 0; i < ammoAmount; i++)
                            {
                                Vector3 desiredPosition = navHit.position + Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f) * Vector3.forward * Random.Range(0.7f, 1.5f);
                                AmmoPickup ammoPickup = AmmoPickup.Create(ammoType);
                                if (ammoPickup != null)
                                {
                                    if (NavMesh.Raycast(navHit.position, desiredPosition, out navHit, -1))
                                        continue;
                                    ammoPickup.Drop(desiredPosition + Vector3.up * 0.25f, Quaternion.Euler(Vector3.up * Random.Range(0.0f, 360.0f)), false);
                                }
                            }
                            break;

                        case 1:
                            HealthPickup healthPickup = HealthPickup.Create();
                            if (healthPickup != null)
                                healthPickup.Drop(navHit.position + Vector3.up * 0.8f, Quaternion.Euler(Vector3.up * Random.Range(0.0f, 360.0f)), false);
                            break;

                        case 2:
                            GrenadePickup grenadePickup = GrenadePickup.Create();
                            if (grenadePickup != null)
                                grenadePickup.Drop(navHit.position + Vector3.up * 0.8f, Quaternion.Euler(Vector3.up * Random.Range(0.0f, 360.0f)), false);
                            break;
                    }
                }
                break;
        }
    }

    private void OnDrawGizmos()
    {
        // There is no default case, so a rarity outside these three keeps whatever Gizmos.color
        // was last set.
        switch (rarity)
        {
            case Rarity.COMMON: Gizmos.color = new Color32(229, 229, 229, 255); break;
            case Rarity.UNCOMMON: Gizmos.color = new Color32(127, 127, 255, 255); break;
            case Rarity.RARE: Gizmos.color = new Color32(170, 140, 197, 255); break;
        }

        // The sphere is centred 15 units above the object, not on it.
        Gizmos.DrawSphere(transform.position + Vector3.up * 15.0f, radius);
    }

    private void OnDrawGizmosSelected()
    {
        switch(rarity)
        {
            case Rarity.COMMON: Gizmos.color = new Color32(229, 229, 229, 255); break;
            case Rarity.UNCOMMON: Gizmos.color = new Color32(127, 127, 255, 255); break;
            case Rarity.RARE: Gizmos.color = new Color32(170, 140, 197, 255); break;
        }

        // Concentric spheres at 100, 95, 90 and 85 percent of radius stack up so the selected area
        // draws denser than the others.
        Gizmos.DrawSphere(transform.position + Vector3.up * 15.0f, radius);
        Gizmos.DrawSphere(transform.position + Vector3.up * 15.0f, radius * 0.95f);
        Gizmos.DrawSphere(transform.position + Vector3.up * 15.0f, radius * 0.90f);
        Gizmos.DrawSphere(transform.position + Vector3.up * 15.0f, radius * 0.85f);
    }
}
