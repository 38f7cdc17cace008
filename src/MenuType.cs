/// <summary>
/// Seven menu kinds; COUNT, at seven, follows them as their count.
/// </summary>
public enum MenuType
{
	START,
	CHARACTER,
	MP_JOIN,
	MP_MATCH_OVER,
	TUTORIAL,
	AR_SETUP,
	FRIENDS,
	COUNT
}
