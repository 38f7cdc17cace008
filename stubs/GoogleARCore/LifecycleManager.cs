// Stand-in for ARCore's internal session manager: keeps the device's state (ARCore installed, tracking, the session's configuration, the plane found).
using GoogleARCore;
using UnityEngine;
using UnityEngine.SpatialTracking;

namespace GoogleARCoreInternal {
	public class LifecycleManager {
		public static LifecycleManager Instance { get; private set; } = new LifecycleManager();

		public static ApkAvailabilityStatus apkAvailability = ApkAvailabilityStatus.SupportedInstalled;
		// The table's top, in front of the device camera (half a metre above the table, looking down at 45 degrees).
		public static Vector3 planeCenter = new Vector3(0f, 0f, 0.5f);
		public static Vector2 planeSize = new Vector2(1f, 1f);

		public SessionStatus status = SessionStatus.Tracking;
		public ARCoreSessionConfig config = new ARCoreSessionConfig();
		public TrackedPlane plane;
		public NativeSession NativeSession { get; } = new NativeSession();

		public AsyncTask<ApkAvailabilityStatus> CheckApkAvailability() {
			return new AsyncTask<ApkAvailabilityStatus>(apkAvailability);
		}

		internal static void Reset() {
			Instance = new LifecycleManager();
			apkAvailability = ApkAvailabilityStatus.SupportedInstalled;
			TrackedPoseDriver.devicePosition = new Vector3(0f, 0.5f, 0f);
			TrackedPoseDriver.deviceRotation = Quaternion.Euler(45f, 0f, 0f);
		}
	}

	public class NativeSession {
		public SessionApi SessionApi { get; } = new SessionApi();
	}

	public class SessionApi {
		public void SetConfiguration(ARCoreSessionConfig config) {
			LifecycleManager.Instance.config = config;
		}
	}
}
