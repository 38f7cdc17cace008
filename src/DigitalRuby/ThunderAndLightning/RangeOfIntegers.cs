/*
 * Serializable pair of integer bounds; a default value has both at zero.
 */
using System;

namespace DigitalRuby.ThunderAndLightning
{
	[Serializable]
	public struct RangeOfIntegers
	{
		public int Minimum;

		public int Maximum;
	}
}
