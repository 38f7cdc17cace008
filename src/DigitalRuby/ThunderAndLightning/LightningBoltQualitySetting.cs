/*
 * Two quality options, where UseScript is zero and so the default.
 */
namespace DigitalRuby.ThunderAndLightning
{
	public enum LightningBoltQualitySetting
	{
		UseScript,
		LimitToQualitySetting
	}
}
