using GoogleARCore;
using GoogleARCoreInternal;
using Start;
using UnityEngine;
using UnityEngine.SpatialTracking;
using UnityEngine.StandIn;
using Xunit;

public class ArTests {
	[Fact]
	public void ArButtonScansPlacesAndAcceptsTheArena() {
		Boot.Fresh();
		// Pitch 45° and yaw 30°; the arena twist checked after Accept is the yaw alone, 30.
		TrackedPoseDriver.deviceRotation = Quaternion.Euler(45f, 30f, 0f);
		Engine.Run(1f);
		Commands.Run("click ArMode");
		Assert.True(GameController.arMode);
		Assert.Equal(MenuType.AR_SETUP, MenusManager.Instance().GetCurMenuType());
		// Before a plane is found the Accept button is not active, so the click finds nothing to
		// press and reports it.
		Assert.Equal("no active button or toggle named Accept", Commands.Run("click Accept"));
		// Eight seconds of scanning must place exactly one ArPlane.
		Engine.Run(8f);
		Assert.Single(Object.FindObjectsOfType<ArPlane>());
		Commands.Run("click Accept");
		Engine.Run(4f);
		Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
		Assert.True(GameController.arMode);
		Assert.Equal(30f, GameController.arTwistAngle, 2);
		Assert.Equal(15f * Mathf.Sqrt(2f), ArCoreCameraScaler.TransformPoint(TrackedPoseDriver.devicePosition).magnitude, 2);
		// A second click on ArMode turns AR off again.
		Commands.Run("click ArMode");
		Assert.False(GameController.arMode);
	}

	// The match's AR camera is the device's pose scaled to the arena; a frame without a new pose keeps it.
	[Fact]
	public void ArMatchCameraKeepsItsPlaceWhileTrackingIsLost() {
		Boot.Fresh();
		foreach (string c in new[] { "wait 1", "click ArMode", "wait 8", "click Accept", "wait 4", "click Offline", "click Play", "click Skip", "click Solo", "click Easy", "wait 2" }) Commands.Run(c);
		Transform cam = Object.FindObjectOfType<ArCoreCameraScaler>().transform;
		Vector3 scaled = ArCoreCameraScaler.TransformPoint(TrackedPoseDriver.devicePosition);
		Assert.Equal(scaled, cam.localPosition);
		// With the driver disabled no new pose reaches the camera, as when tracking is lost.
		cam.GetComponent<TrackedPoseDriver>().enabled = false;
		Engine.Run(1f);
		Assert.Equal(scaled, cam.localPosition);
	}

	// A session error leaves AR mode, each time the player turns it on again.
	[Fact]
	public void ArSessionErrorLeavesArModeEveryTime() {
		Boot.Fresh();
		Engine.Run(1f);
		for (int i = 0; i < 2; i++) {
			// Tracking is set before each click, since the previous round left the session in
			// FatalError.
			LifecycleManager.Instance.status = SessionStatus.Tracking;
			Commands.Run("click ArMode");
			Assert.True(GameController.arMode);
			LifecycleManager.Instance.status = SessionStatus.FatalError;
			Engine.Run(2f);
			Assert.False(GameController.arMode);
		}
	}
}
