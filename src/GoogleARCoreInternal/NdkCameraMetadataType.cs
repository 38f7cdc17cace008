/*
 * Metadata value types numbered 0 to 5; NumTypes, at six, counts them.
 */
using System;

namespace GoogleARCoreInternal
{
	public enum NdkCameraMetadataType
	{
		Byte,
		Int32,
		Float,
		Int64,
		Double,
		Rational,
		NumTypes
	}
}
