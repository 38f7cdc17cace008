/// <summary>
/// Ownership handling options: Fixed is zero, Takeover one, Request two.
/// </summary>
public enum OwnershipOption
{
	Fixed,
	Takeover,
	Request
}
