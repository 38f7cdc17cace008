/*
 * Keeps an ordered ring of waypoint transforms and answers three queries on it: the nearest
 * waypoint to a point, and the next or previous waypoint around the ring. All three skip waypoints
 * that PlayAreaWall.IsInArea rejects for the given safeZoneOnly flag, and return null when none
 * qualify. The same ring is drawn in the editor as NavMesh routes between neighbouring waypoints.
 */
using UnityEngine;
using UnityEngine.AI;

public class AIWanderLoop : MonoBehaviour
{
    /// <summary>
    /// Array order defines the ring: index i links to i + 1, and the last entry links back to index
    /// 0.
    /// </summary>
    [SerializeField]
    public Transform[] nodes;

    public Transform NearestNode(Vector3 toPoint, bool safeZoneOnly = false)
    {
        float closestDistance = Mathf.Infinity;
        float thisDistance;
        Transform closestNode = null;
        for (int i = 0; i < nodes.Length; i++)
        {
            if (PlayAreaWall.IsInArea(nodes[i].transform.position, safeZoneOnly))
            {
                // Squared distance gives the same ordering as true distance without a square root.
                // A node tied with the best so far keeps the earlier one, because the comparison
                // is strict.
                thisDistance = Vector3.SqrMagnitude(nodes[i].position - toPoint);
                if (thisDistance < closestDistance)
                {
                    closestNode = nodes[i];
                    closestDistance = thisDistance;
                }
            }
        }
        return closestNode;
    }

    public Transform NextNode(Transform fromNode, bool safeZoneOnly = false)
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            // Only the first slot holding fromNode yields a result in practice; if fromNode is
            // absent, the method falls through to null.
            if (nodes[i] == fromNode)
            {
                int nextIndex;
                for (int stepsAway = 1; stepsAway < nodes.Length; stepsAway++)
                {
                    // Wraps past the end. With 4 nodes and i = 3, stepsAway = 1 gives (3 + 1) % 4
                    // = 0. fromNode itself is never returned.
                    nextIndex = (i + stepsAway) % nodes.Length;
                    if (nextIndex == i)
                        break;
                    else
                    {
                        if (PlayAreaWall.IsInArea(nodes[nextIndex].transform.position, safeZoneOnly))
                            return nodes[nextIndex];
                    }
                }
            }
        }
        return null;
    }

    public Transform PreviousNode(Transform fromNode, bool safeZoneOnly = false)
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            if (nodes[i] == fromNode)
            {
                int nextIndex;
                for (int stepsAway = 1; stepsAway < nodes.Length; stepsAway++) {
                    // Adding nodes.Length keeps the left operand non-negative, because C# % keeps
                    // the sign of a negative dividend. With 4 nodes and i = 0, stepsAway = 1 gives
                    // (0 - 1 + 4) % 4 = 3.
                    nextIndex = (i - stepsAway + nodes.Length) % nodes.Length;
                    if (nextIndex == i)
                        break;
                    else
                    {
                        if (PlayAreaWall.IsInArea(nodes[nextIndex].transform.position, safeZoneOnly))
                            return nodes[nextIndex];
                    }
                }
            }
        }
        return null;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        for (int i = 0; i < nodes.Length; i++)
        {
            Gizmos.DrawSphere(nodes[i].position, 0.2f);
        }
        // One NavMeshPath is reused for every segment. Area mask -1 allows all NavMesh areas, and
        // a segment with no path has too few corners to draw.
        NavMeshPath path = new NavMeshPath();
        for (int i = 0; i < nodes.Length - 1; i++)
        {
            NavMesh.CalculatePath(nodes[i].position, nodes[i + 1].position, -1, path);
            for (int j = 0; j < path.corners.Length - 1; j++)
            {
                // The segment colour shifts from yellow towards red by i / nodes.Length, so the
                // ring's direction is visible in the scene view.
                Gizmos.color = Color.Lerp(Color.yellow, Color.red, ((float)i / nodes.Length));
                Gizmos.DrawLine(path.corners[j], path.corners[j + 1]);
            }
        }
        if (nodes.Length > 1)
        {
            // Draws the closing segment from the last node back to node 0, in solid red.
            NavMesh.CalculatePath(nodes[nodes.Length - 1].position, nodes[0].position, -1, path);
            for (int j = 0; j < path.corners.Length - 1; j++)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawLine(path.corners[j], path.corners[j + 1]);
            }
        }
    }
}
