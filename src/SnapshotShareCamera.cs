/*
 * After each render of this camera, ShareSnapshot processes its snapshot.
 */
using UnityEngine;

public class SnapshotShareCamera : MonoBehaviour {
	#region member variables
	[SerializeField]
	private ShareSnapshot shareSnapshot;
	#endregion

	void OnPostRender()
	{
		shareSnapshot.ProcessSnapshot ();
	}
}
