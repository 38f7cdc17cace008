using GoogleARCoreInternal;
using UnityEngine;

namespace GoogleARCore
{
	public enum TrackableQueryFilter
	{
		/// <summary>
		/// All is 0, so it is the default for an unset field.
		/// </summary>
		All,
		New,
		Updated
	}
}
