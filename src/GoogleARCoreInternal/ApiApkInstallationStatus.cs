/*
 * Install statuses; Error at 200 puts the three later errors at 201 to 203.
 */
namespace GoogleARCoreInternal
{
	public enum ApiApkInstallationStatus
	{
		Uninitialized,
		Requested,
		Success = 100,
		Error = 200,
		ErrorDeviceNotCompatible,
		ErrorAndroidVersionNotSupported,
		ErrorUserDeclined
	}
}
