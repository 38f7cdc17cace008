// Stand-in for ARKit's camera manager: keeps the camera that the AR session drives.
using UnityEngine;

public class UnityARCameraManager : MonoBehaviour {
	internal static UnityARCameraManager instance;
	public Camera m_camera;

	void Awake() {
		instance = this;
	}

	public static UnityARCameraManager Instance() {
		return instance;
	}

	public void SetCamera(Camera newCamera) {
		m_camera = newCamera;
	}
}
