/*
 * Editor-side grouping of obstacle colliders: Group gathers this object's colliders and adjacent
 * colliders on the "Obstacles" layer into groupedColliders, Clear empties the array, and the
 * selected-gizmo pass outlines the grouped meshes in red.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroupableObstacle : MonoBehaviour
{
    [SerializeField]
    public bool isCornerPiece;
    [SerializeField]
    public Collider[] groupedColliders;

    public void Group()
    {
        List<Collider> foundColliders = new List<Collider>();

        foreach (Collider c in GetComponentsInChildren<Collider>())
        {
            if (!foundColliders.Contains(c))
            {
                foundColliders.Add(c);
            }

            // Rotation is briefly reset so bounds gives the collider's size along its own axes
            // instead of the world-aligned box, then restored.
            Quaternion rot = c.transform.rotation;
            c.transform.rotation = Quaternion.identity;
            Bounds bounds = c.bounds;
            c.transform.rotation = rot;

            // Half extents grow by 10% to catch touching neighbours, e.g. size (2,1,4) gives
            // (1.1,0.55,2.2); only this object's own colliders are searched from, never neighbours
            // that were added.
            Collider[] colliders = Physics.OverlapBox(c.bounds.center, bounds.size * 0.5f * 1.1f, rot, 1 << LayerMask.NameToLayer("Obstacles"));
            
            foreach (Collider newC in colliders)
            {
                if (!foundColliders.Contains(newC))
                {
                    // A neighbour joins if its rotation exactly matches, or if either side belongs
                    // to a corner piece.
                    if (newC.transform.rotation == rot || isCornerPiece ||
                        (newC.GetComponentInParent<GroupableObstacle>() != null && newC.GetComponentInParent<GroupableObstacle>().isCornerPiece))
                    {
                        foundColliders.Add(newC);
                    }
                }
            }
        }

        groupedColliders = foundColliders.ToArray();
    }

    public void Clear()
    {
        groupedColliders = new Collider[0];
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        foreach (Collider c in groupedColliders)
        {
            foreach(MeshFilter f in c.GetComponentsInChildren<MeshFilter>())
            {
                Gizmos.DrawWireMesh(f.sharedMesh, c.transform.position, c.transform.rotation, c.transform.lossyScale);
            }
        }
    }
}
