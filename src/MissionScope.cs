/// <summary>
/// Mission scope is global or per match; COUNT equals two.
/// </summary>
public enum MissionScope
{
	GLOBAL,
	MATCH,
	COUNT
}
