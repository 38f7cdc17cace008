/*
 * Chooses by CameraType which scene camera is used: REGULAR outside AR mode, ARCORE in AR mode.
 * Awake publishes that Camera for Instance, and Start untags and disables every other camera.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
	public enum CameraType
	{
		REGULAR,
		ARKIT,
		ARCORE
	}

	[SerializeField]
	private CameraType cameraType;
	private static Camera gameCamera;

	public static Camera Instance()
	{
		return gameCamera;
	}

	public void TearDown()
	{
		if( cameraType == CameraType.ARKIT )
		{
			UnityARCameraManager.Instance().SetCamera( null );
		}
	}

	void Awake()
	{
		if( GameController.arMode )
		{
			if( cameraType == CameraType.ARCORE )
			{
				gameCamera = gameObject.GetComponent<Camera>();
			}
		}
		else if( cameraType == CameraType.REGULAR )
		{
			gameCamera = gameObject.GetComponent<Camera>();
		}
	}

	void Start()
	{
		if( GameController.arMode )
		{
			switch( cameraType )
			{
				case( CameraType.ARCORE ):
					break;
				default:
					// Clearing the tag keeps a disabled camera out of tag lookups such as
					// Camera.main.
					gameObject.tag = "Untagged";
					gameObject.SetActive( false );
					break;
			}
		}
		else
		{
			switch( cameraType )
			{
				case( CameraType.REGULAR ):
					break;
				default:
					gameObject.tag = "Untagged";
					gameObject.SetActive( false );
					break;
			}
		}
	}

	void Update()
	{}
}
