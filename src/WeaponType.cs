/// <summary>
/// Weapon kinds numbered from Standard at zero to Needle at three.
/// </summary>
public enum WeaponType
{
	Standard,
	Spread,
	Laser,
	Needle
}
