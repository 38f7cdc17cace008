public enum ViewSynchronization
{
	Off,
	/// <summary>
	/// Off is 0, so it is the default for an unset field.
	/// </summary>
	ReliableDeltaCompressed,
	Unreliable,
	UnreliableOnChange
}
