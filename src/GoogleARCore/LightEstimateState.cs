/*
 * Whether a light estimate is usable; NotValid is zero and so the default.
 */
using GoogleARCoreInternal;
using UnityEngine;

namespace GoogleARCore
{
	public enum LightEstimateState
	{
		NotValid,
		Valid
	}
}
