/*
 * Rational value kept as separate integer numerator and denominator fields.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace GoogleARCore
{
	public struct CameraMetadataRational
	{
		public int Numerator;

		public int Denominator;
	}
}
