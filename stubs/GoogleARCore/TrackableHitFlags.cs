using GoogleARCoreInternal;
using System;
using UnityEngine;

namespace GoogleARCore
{
	[Flags]
	public enum TrackableHitFlags
	{
		/// <summary>
		/// Bits combine, so PlaneWithinPolygon | FeaturePoint is 0x9.
		/// </summary>
		None = 0,
		PlaneWithinPolygon = 0x1,
		PlaneWithinBounds = 0x2,
		PlaneWithinInfinity = 0x4,
		FeaturePoint = 0x8,
		FeaturePointWithSurfaceNormal = 0x10
	}
}
