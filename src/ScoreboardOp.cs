/// <summary>
/// Scoreboard operations: update scores (zero, the default) or remove.
/// </summary>
public enum ScoreboardOp
{
	UpdateScores,
	Remove
}
