// Stand-in for ARCore's session API: a device with ARCore installed that tracks and finds one table-top plane in front of its camera.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SpatialTracking;
using GoogleARCoreInternal;

namespace GoogleARCore {
	public enum SessionStatus { None, Tracking, ErrorPermissionNotGranted, FatalError }

	public enum ApkAvailabilityStatus { UnknownError, UnsupportedDeviceNotCapable, SupportedNotInstalled, SupportedApkTooOld, SupportedInstalled }

	public static class SessionStatusExtensions {
		public static bool IsError(this SessionStatus status) {
			return status >= SessionStatus.ErrorPermissionNotGranted;
		}
	}

	public class AsyncTask<T> {
		public T Result { get; private set; }

		public AsyncTask(T result) {
			Result = result;
		}

		// The device answers at once, so the task is already complete.
		public CustomYieldInstruction WaitForCompletion() {
			return new WaitUntil(() => true);
		}
	}

	public class ARCoreSessionConfig : ScriptableObject {
		public bool EnablePlaneFinding = true;
		public bool EnableLightEstimation = true;
		public bool MatchCameraFramerate = true;
	}

	public class TrackedPlane {
		internal Vector3 center;
		internal Vector2 size;
	}

	public struct TrackableHit {
		public Pose Pose;
	}

	public static class Session {
		public static SessionStatus Status {
			get { return LifecycleManager.Instance.status; }
		}

		// The plane is found once the session looks for planes; New reports it only the first time.
		public static void GetTrackables(List<TrackedPlane> trackables, TrackableQueryFilter filter) {
			var lm = LifecycleManager.Instance;
			bool isNew = lm.plane == null && lm.config.EnablePlaneFinding;
			if (isNew) {
				lm.plane = new TrackedPlane { center = LifecycleManager.planeCenter, size = LifecycleManager.planeSize };
			}
			trackables.Clear();
			if (lm.plane != null && (isNew || filter != TrackableQueryFilter.New)) {
				trackables.Add(lm.plane);
			}
		}

		/// <summary>
		/// In this stub the installation succeeds at once and marks ARCore installed; real ARCore
		/// asks the user to install or update ARCore first.
		/// </summary>
		public static AsyncTask<ApkInstallationStatus> RequestApkInstallation(bool userRequested) {
			LifecycleManager.apkAvailability = ApkAvailabilityStatus.SupportedInstalled;
			return new AsyncTask<ApkInstallationStatus>(ApkInstallationStatus.Success);
		}
	}

	public static class Frame {
		const float verticalFov = 60f;

		// A ray from the device camera through the screen point, against the found plane.
		public static bool Raycast(float x, float y, TrackableHitFlags filter, out TrackableHit hit) {
			hit = new TrackableHit();
			var plane = LifecycleManager.Instance.plane;
			if (plane == null) return false;
			float t = Mathf.Tan(verticalFov * 0.5f * Mathf.Deg2Rad);
			var dir = TrackedPoseDriver.deviceRotation * new Vector3((x / Screen.width * 2f - 1f) * t * Screen.width / Screen.height, (y / Screen.height * 2f - 1f) * t, 1f);
			var from = TrackedPoseDriver.devicePosition;
			if (dir.y >= 0f) return false;
			var point = from + dir * ((plane.center.y - from.y) / dir.y);
			bool inside = Mathf.Abs(point.x - plane.center.x) <= plane.size.x / 2f && Mathf.Abs(point.z - plane.center.z) <= plane.size.y / 2f;
			bool onPlane = (filter & TrackableHitFlags.PlaneWithinInfinity) != 0 ||
				inside && (filter & (TrackableHitFlags.PlaneWithinPolygon | TrackableHitFlags.PlaneWithinBounds)) != 0;
			if (!onPlane) return false;
			hit.Pose = new Pose(point, Quaternion.identity);
			return true;
		}
	}
}

namespace GoogleARCore.HelloAR {
	public class TrackedPlaneVisualizer : MonoBehaviour {
		private TrackedPlane m_TrackedPlane;

		public void Initialize(TrackedPlane plane) {
			m_TrackedPlane = plane;
		}
	}
}
