/*
 * Tracking status with three values; Tracking is zero and so the default.
 */
using GoogleARCoreInternal;
using UnityEngine;

namespace GoogleARCore
{
	public enum TrackingState
	{
		Tracking,
		Paused,
		Stopped
	}
}
