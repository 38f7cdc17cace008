/*
 * Camera status codes; ErrorBase and ErrorUnknown share -10000, and Ok is zero.
 */
namespace GoogleARCoreInternal
{
	public enum NdkCameraStatus
	{
		Ok,
		ErrorBase = -10000,
		ErrorUnknown = -10000,
		ErrorInvalidParameter = -10001,
		ErrorMetadataNotFound = -10004
	}
}
