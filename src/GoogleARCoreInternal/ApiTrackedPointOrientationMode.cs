/*
 * Same two members in the same order as TrackedPointOrientationMode, Identity zero.
 */
namespace GoogleARCoreInternal
{
	public enum ApiTrackedPointOrientationMode
	{
		Identity,
		SurfaceNormal
	}
}
