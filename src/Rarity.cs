/// <summary>
/// Rarity tiers; COUNT, at three, follows COMMON, UNCOMMON and RARE.
/// </summary>
public enum Rarity
{
	COMMON,
	UNCOMMON,
	RARE,
	COUNT
}
