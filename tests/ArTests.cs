using Start;
using UnityEngine;
using UnityEngine.SpatialTracking;
using UnityEngine.StandIn;
using Xunit;

public class ArTests {
	[Fact]
	public void ArButtonScansPlacesAndAcceptsTheArena() {
		Boot.Fresh();
		TrackedPoseDriver.deviceRotation = Quaternion.Euler(45f, 30f, 0f);
		Engine.Run(1f);
		Commands.Run("click ArMode");
		Assert.True(GameController.arMode);
		Assert.Equal(MenuType.AR_SETUP, MenusManager.Instance().GetCurMenuType());
		Assert.Equal("no active button or toggle named Accept", Commands.Run("click Accept"));
		Engine.Run(8f);
		Assert.Single(Object.FindObjectsOfType<ArPlane>());
		Commands.Run("click Accept");
		Engine.Run(4f);
		Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
		Assert.True(GameController.arMode);
		Assert.Equal(30f, GameController.arTwistAngle, 2);
		Assert.Equal(15f * Mathf.Sqrt(2f), ArCoreCameraScaler.TransformPoint(TrackedPoseDriver.devicePosition).magnitude, 2);
		Commands.Run("click ArMode");
		Assert.False(GameController.arMode);
	}
}
