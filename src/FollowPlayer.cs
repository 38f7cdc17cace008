/*
 * Keeps this object over the player each frame and places the shared audio listener. LateUpdate
 * does nothing until SetPlayer supplies a player. Awake stores the static instance that Instance
 * returns, and in AR mode it resets the local pose first.
 */
using UnityEngine;

/*
 * Class Description-->
 * Follows the bear and where applicable re-positions the camera
 */

public class FollowPlayer : MonoBehaviour
{

	#region PRIVATE_METHODS_FIELDS



	private NetworkedPlayer player;
	private Vector3 offset;
	private Vector3 playersOffset;
	private static FollowPlayer followPlayer;
	private Vector3 listenerOffset = Vector3.zero;


	#endregion



	#region MONO_BEHAVIOUR_METHODS



	public static FollowPlayer Instance()
	{
		return followPlayer;
	}


	void Awake()
	{
		followPlayer = this;

		if( GameController.arMode )
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.Euler( 0, 45 - GameController.arTwistAngle, 0 );
		}
	}


	public void SetPlayer( NetworkedPlayer po )
	{
		player = po;
		// Snaps to the player on X and Z but keeps the current height, and zeroes the eased offset
		// so LateUpdate starts from none.
		transform.position = new Vector3(player.transform.position.x, transform.position.y, player.transform.position.z);
		offset = playersOffset = Vector3.zero;

		SetUpAudioListener();
	}

	private void SetUpAudioListener()
	{
		Vector3 targetLocation;

		Plane plane = new Plane( Vector3.up, Vector3.zero );
		float rayPoint;

		// The screen-centre ray meets the ground plane y = 0, and the listener goes 2 units short
		// of that hit along the camera's forward.
		plane.Raycast( Camera.main.ScreenPointToRay( new Vector3( Screen.width / 2f, Screen.height / 2f, 0 ) ),
					   out rayPoint );

		targetLocation = Camera.main.transform.position + (Camera.main.transform.forward * (rayPoint - 2));

		PersistentAudioListener.Move( targetLocation );

		listenerOffset = targetLocation - transform.position;
	}
	
	void LateUpdate()
	{
		if( player == null) return;

		Vector3 target = player.CameraOffset();

		// The step grows with the squared gap: a gap of 2 at deltaTime 0.02 moves 0.02 × 4 × 0.5 =
		// 0.04 units, so large gaps close fast and small ones slowly.
		offset = Vector3.MoveTowards(offset, target, Time.deltaTime * (target - offset).sqrMagnitude * 0.5f);

		transform.position = new Vector3(player.transform.position.x, player.transform.position.y, player.transform.position.z) + offset;

		if( GameController.arMode )
		{
			PlayAreaWall.Instance().UpdateArCulling( transform.position, player.visibilityMultiplier, false );
		}

		PersistentAudioListener.Move( player.transform.position + (Vector3.up*2) );
	}

	#endregion
}
