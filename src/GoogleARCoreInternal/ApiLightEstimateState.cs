/*
 * Mirrors LightEstimateState's order, with NotValid at zero and Valid at one.
 */
namespace GoogleARCoreInternal
{
	public enum ApiLightEstimateState
	{
		NotValid,
		Valid
	}
}
