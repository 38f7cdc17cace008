public enum MatchmakingMode : byte
{
	/// <summary>
	/// FillRoom is 0, so it is the default for an unset field.
	/// </summary>
	FillRoom,
	SerialMatching,
	RandomMatching
}
