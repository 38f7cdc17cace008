// Stand-in for UnbiasedTime: the device's clock.
using System;

public class UnbiasedTime {
	public static readonly UnbiasedTime Instance = new UnbiasedTime();

	public DateTime Now() {
		return DateTime.Now;
	}
}
