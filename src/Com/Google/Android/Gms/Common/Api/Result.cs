/*
 * Declares a result type that can report its Status when asked.
 */
using System.Runtime.CompilerServices;

namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		Status getStatus();
	}
}
