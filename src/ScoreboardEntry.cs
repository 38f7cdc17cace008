/// <summary>
/// Per-player scoreboard row with player, name, AI view id, team and stats.
/// </summary>
public struct ScoreboardEntry
{
	public PhotonPlayer player;

	public string name;

	public int aiPhotonViewId;

	public int team;

	public int kills;

	public int deaths;

	public int ping;

	public int performanceRating;
}
