using UnityEngine;
using UnityEngine.AI;

public partial class Arena
{
	/// <summary>
	/// The nearest point on the NavMesh to the normalized map position, searching only the outdoor
	/// areas when asked; walkablePosition is where that point lies on the map.
	/// </summary>
	public Vector3 NormalizedPositionToWalkablePosition(Vector2 normalizedPosition, out Vector2 walkablePosition, bool outdoorOnly = false)
	{
		Vector3 position = NormalizedPositionToWorldPosition(normalizedPosition);
		NavMeshHit hit;
		if (NavMesh.SamplePosition(position, out hit, Mathf.Infinity, outdoorOnly ? outdoorMask : NavMesh.AllAreas))
		{
			position = hit.position;
		}
		walkablePosition = WorldPositionToNormalizedPosition(position);
		return position;
	}
}
