/*
 * Trackable kinds; Plane and Point are BaseTrackable plus one and plus two.
 */
namespace GoogleARCoreInternal
{
	public enum ApiTrackableType
	{
		Invalid = 0,
		BaseTrackable = 1095893248,
		Plane = 1095893249,
		Point = 1095893250
	}
}
