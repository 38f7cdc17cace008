/*
 * Light estimation modes, where Disabled is zero and AmbientIntensity is one.
 */
namespace GoogleARCoreInternal
{
	public enum ApiLightEstimationMode
	{
		Disabled,
		AmbientIntensity
	}
}
