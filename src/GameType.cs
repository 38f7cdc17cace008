/// <summary>
/// Match sizes; COUNT is three, the number of real types before it.
/// </summary>
public enum GameType
{
	SOLO,
	DUO,
	SQUAD,
	COUNT
}
