/*
 * After each render of this camera, tells HighScoreSnapshot to process its snapshot.
 */
using UnityEngine;

public class SnapshotCamera : MonoBehaviour {
	#region member variables
	[SerializeField]
	private HighScoreSnapshot highScoreSnapshot;
	#endregion

	void OnPostRender()
	{
		highScoreSnapshot.ProcessSnapshot ();
	}
}
