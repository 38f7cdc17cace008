/*
 * Serializable pair of float bounds; a default value has both at zero.
 */
using System;

namespace DigitalRuby.ThunderAndLightning
{
	[Serializable]
	public struct RangeOfFloats
	{
		public float Minimum;

		public float Maximum;
	}
}
