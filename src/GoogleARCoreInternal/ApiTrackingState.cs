/*
 * Matches TrackingState member for member: Tracking 0, Paused 1, Stopped 2.
 */
namespace GoogleARCoreInternal
{
	public enum ApiTrackingState
	{
		Tracking,
		Paused,
		Stopped
	}
}
