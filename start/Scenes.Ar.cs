/*
 * Builds the AR objects in code and wires them into the game's components by field name. BuildAr
 * registers a loader for the ArPlane resource and creates the support wrapper with its ARKit and
 * ARCore device children. It also adds an AR button to the start menu that switches to the AR
 * setup menu, and fills that menu with its messages and buttons. BuildArMap adds a tracked camera
 * under the map's CameraRig.
 */
using GoogleARCore;
using GoogleARCore.HelloAR;
using UnityEngine;
using UnityEngine.SpatialTracking;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Start {
	// The AR table-top mode: the AR support check with the ARCore device (its camera and plane finder), the
	// AR mode button in the start menu, the AR setup menu's content; in the battle maps the AR camera.
	public static partial class Scenes {
		static partial void BuildAr(Transform canvas) {
			// The ArPlane later loaded for the controller's TrackedPlanePrefab comes from this
			// factory; the plane is activated only after its three components are added.
			Engine.RegisterResource("ArPlane", () => {
				GameObject p = Build.Obj("ArPlane", null, false);
				p.AddComponent<MeshRenderer>();
				p.AddComponent<TrackedPlaneVisualizer>();
				p.AddComponent<ArPlane>();
				p.SetActive(true);
				return p;
			});

			// The support object is built inactive and switched on only after its fields and
			// children are set, so its components wake up with their references already in place.
			GameObject support = Build.Obj("ArSupport", null, false);
			ArSupportWrapper wrapper = support.AddComponent<ArSupportWrapper>();
			Build.Set(wrapper, "arCoreSessionConfig", ScriptableObject.CreateInstance<ARCoreSessionConfig>());
			GameObject arKit = Build.Obj("ARKit", support.transform, false);
			arKit.AddComponent<UnityARCameraManager>();
			Build.Set(wrapper, "arKitManager", arKit);
			GameObject device = Build.Obj("ARCore Device", support.transform, false);
			Build.Set(wrapper, "arCoreManager", device);
			ARCoreController controller = device.AddComponent<ARCoreController>();
			Build.Set(controller, "TrackedPlanePrefab", Resources.Load<GameObject>("ArPlane"));
			Build.Set(controller, "quitButton", device.AddComponent<MenuSwitchButton>());
			// The setup camera is a child of the inactive device object and is handed to
			// MenuArSetup as its ARCore setup camera.
			GameObject setupCamera = Build.Obj("First Person Camera", device.transform, false);
			setupCamera.AddComponent<TrackedPoseDriver>();
			Camera arCamera = setupCamera.AddComponent<Camera>();
			Transform frame = Build.Obj("ArFrame", support.transform, false).transform;

			// The AR mode button in the start menu: shown once AR is found supported.
			Button arButton = Build.Button(menuRoots[MenuType.START], "ArMode", "AR", null);
			ArModeButton arMode = arButton.gameObject.AddComponent<ArModeButton>();
			Build.Set(arMode, "iconOn", Build.Obj("IconOn", arButton.transform).AddComponent<Image>());
			Build.Set(arMode, "activeHighlight", Build.Obj("Highlight", arButton.transform).AddComponent<Image>());
			Build.Set(arMode, "iconOff", Build.Obj("IconOff", arButton.transform).AddComponent<Image>());
			// Besides its own press handler, the button switches to the AR setup menu through a
			// MenuSwitchButton. The wrapper, and the GameController when one exists, each get a
			// reference to the button object.
			Build.Set(arButton.gameObject.AddComponent<MenuSwitchButton>(), "menuType", MenuType.AR_SETUP);
			arButton.onClick.AddListener(arMode.OnPressed);
			Build.Set(wrapper, "arModeButton", arButton.gameObject);
			GameController gc = Object.FindObjectOfType<GameController>();
			if (gc != null) Build.Set(gc, "arModeButton", arButton.gameObject);
			support.SetActive(true);

			MenuArSetup setup = MenuArSetup.Instance();
			Transform content = menuRoots[MenuType.AR_SETUP];
			Build.Set(setup, "arSetupCamera_arCore", arCamera);
			Build.Set(setup, "arFrameTransform", frame);
			Build.Set(setup, "arModeButton", arMode);
			// Entries come in pairs of field name and text. Each pair makes a label named after
			// its field, so content.Find can look the label up by that name, as the Retry button
			// does with failMessage.
			string[] messages = { "scanAreaMessage", "Scan the area around you", "surfaceFoundMessage", "Surface found",
				"tapDragMessage", "Point at the surface to place the arena", "failMessage", "No surface found",
				"completeMessage", "Arena placed" };
			for (int i = 0; i < messages.Length; i += 2) Build.Set(setup, messages[i], Build.Label(content, messages[i], messages[i + 1]).gameObject);
			// Retry is a child of the fail message, so it is hidden whenever that message is.
			Build.Button(content.Find("failMessage"), "Retry", "Retry", setup.DismissFailureMessage);
			Build.Set(setup, "dismissButton", Back(content, "Cancel", "Cancel", 1, setup.Cancel).gameObject);
			Build.Set(setup, "acceptButton", Build.Button(content, "Accept", "Accept", setup.Accept).gameObject);
		}

		// The battle map's AR camera beside the regular one: the device's pose scaled to the arena.
		static partial void BuildArMap() {
			// GameObject.Find sees only active objects, so an active CameraRig must already exist
			// in the map or this line throws. The new camera is tagged MainCamera and set to the
			// ARCORE camera type before it is activated.
			GameObject cam = Build.Obj("ArCore Camera", GameObject.Find("CameraRig").transform, false);
			cam.tag = "MainCamera";
			cam.AddComponent<TrackedPoseDriver>();
			cam.AddComponent<ArCoreCameraScaler>();
			cam.AddComponent<Camera>();
			Build.Set(cam.AddComponent<GameCamera>(), "cameraType", GameCamera.CameraType.ARCORE);
			cam.SetActive(true);
		}
	}
}
