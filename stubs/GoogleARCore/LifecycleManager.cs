// Stand-in for ARCore's internal session manager: keeps the device's state (ARCore installed, tracking, the session's configuration, the plane found).
using GoogleARCore;
using UnityEngine;

namespace GoogleARCoreInternal {
	public class LifecycleManager {
		public static LifecycleManager Instance { get; private set; } = new LifecycleManager();

		public static ApkAvailabilityStatus apkAvailability = ApkAvailabilityStatus.SupportedInstalled;
		// The device camera, half a metre above a table and looking down at 45 degrees, and the table's top.
		public static Vector3 devicePosition = new Vector3(0f, 0.5f, 0f);
		public static Quaternion deviceRotation = Quaternion.Euler(45f, 0f, 0f);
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
