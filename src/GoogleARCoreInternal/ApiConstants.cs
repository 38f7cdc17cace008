/*
 * Three constant name strings for native APIs, fixed at compile time.
 */
namespace GoogleARCoreInternal
{
	public static class ApiConstants
	{
		public const string ARCoreNativeApi = "arcore_sdk";

		public const string ARCoreShimApi = "arcore_unity_api";

		public const string NdkCameraApi = "camera2ndk";
	}
}
