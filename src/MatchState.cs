/// <summary>
/// Match phases in order, from PrePlay at zero to LocalPostPlay at four.
/// </summary>
public enum MatchState
{
	PrePlay,
	Play,
	EndPlay,
	PostPlay,
	LocalPostPlay
}
