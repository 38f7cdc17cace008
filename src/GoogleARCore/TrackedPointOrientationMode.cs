/*
 * Orientation choice for tracked points: identity, or aligned to the surface normal.
 */
namespace GoogleARCore
{
	public enum TrackedPointOrientationMode
	{
		Identity,
		SurfaceNormal
	}
}
