/// <summary>
/// DifficultySelect casts its button values 0 to 3 to this enum, so the order is fixed.
/// </summary>
public enum Difficulty
{
	EASY,
	MEDIUM,
	HARD,
	PRO
}
