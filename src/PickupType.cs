/// <summary>
/// Pickup kinds; Coin is the only member and so the default.
/// </summary>
public enum PickupType
{
	Coin
}
