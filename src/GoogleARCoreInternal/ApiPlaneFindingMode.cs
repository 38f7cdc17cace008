/*
 * Plane finding modes, where Disabled is zero and Horizontal is one.
 */
namespace GoogleARCoreInternal
{
	public enum ApiPlaneFindingMode
	{
		Disabled,
		Horizontal
	}
}
