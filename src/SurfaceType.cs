/// <summary>
/// Ten surface materials, numbered from Metal at zero to Ice at nine.
/// </summary>
public enum SurfaceType
{
	Metal,
	Grass,
	Sand,
	Snow,
	Tile,
	Wood,
	Stone,
	Marsh,
	Dock,
	Ice
}
