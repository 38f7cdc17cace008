/*
 * Update modes, where Blocking is zero and LatestCameraImage is one.
 */
namespace GoogleARCoreInternal
{
	public enum ApiUpdateMode
	{
		Blocking,
		LatestCameraImage
	}
}
