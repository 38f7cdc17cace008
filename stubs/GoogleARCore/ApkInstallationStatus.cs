using GoogleARCoreInternal;
using UnityEngine;

namespace GoogleARCore
{
	public enum ApkInstallationStatus
	{
		Uninitialized,
		Requested,
		Success = 100,
		/// <summary>
		/// Error is 200, so the three errors after it are 201, 202 and 203.
		/// </summary>
		Error = 200,
		ErrorDeviceNotCompatible,
		ErrorAndroidVersionNotSupported,
		ErrorUserDeclined
	}
}
