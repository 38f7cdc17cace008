using UnityEngine;

public class FootstepZone : MonoBehaviour
{
	public static Level level;
	public static SurfaceType defaultSurface = SurfaceType.Grass;

	public SurfaceType surfaceType;

	/// <summary>
	/// tickTock picks the left-foot sound when true and the right-foot sound when false; unlisted
	/// surfaces such as Metal fall back to generic footsteps.
	/// </summary>
	public static GameSound SurfaceToGameSound( SurfaceType surface, bool tickTock )
	{
		switch( surface )
		{
			case SurfaceType.Grass:
				return tickTock ? GameSound.GRASS_RUNNING_L : GameSound.GRASS_RUNNING_R;
			case SurfaceType.Snow:
				return tickTock ? GameSound.SNOW_RUNNING_L : GameSound.SNOW_RUNNING_R;
			case SurfaceType.Sand:
				return tickTock ? GameSound.SAND_RUNNING_L : GameSound.SAND_RUNNING_R;
			case SurfaceType.Tile:
				return tickTock ? GameSound.TILE_RUNNING_L : GameSound.TILE_RUNNING_R;
			case SurfaceType.Wood:
				return tickTock ? GameSound.WOOD_RUNNING_L : GameSound.WOOD_RUNNING_R;
			case SurfaceType.Stone:
				return tickTock ? GameSound.STONE_RUNNING_L : GameSound.STONE_RUNNING_R;

			case SurfaceType.Marsh:
				return tickTock ? GameSound.BOG_RUNNING_L : GameSound.BOG_RUNNING_R;
			case SurfaceType.Dock:
				return tickTock ? GameSound.DOCK_RUNNING_L : GameSound.DOCK_RUNNING_R;
			case SurfaceType.Ice:
				return tickTock ? GameSound.ICE_RUNNING_L : GameSound.ICE_RUNNING_R;

			default:
				return tickTock ? GameSound.FOOTSTEP_LEFT : GameSound.FOOTSTEP_RIGHT;
		}
	}

	/// <summary>
	/// Expects exactly one area bit; a mask with several bits set, or an unknown one, falls through
	/// to Grass.
	/// </summary>
	public static SurfaceType NavMaskToSurfaceType( int mask )
	{
		switch( mask )
		{
			case 16:	// SunnyMeadows - default_surface
				// The same area bit reads as snow on MAP4, so the static level must be set before
				// lookups.
				return level == Level.MAP4 ? SurfaceType.Snow : SurfaceType.Grass;
			case 32:    // SunnyMeadows - sand
			case 2048:  // Bayou - sand
				return SurfaceType.Sand;
			case 64:    // SunnyMeadows - metal
				return SurfaceType.Metal;
			case 128:   // FrostyFoothills - snow
				return SurfaceType.Snow;
			case 256:	// SunnyMeadows - facility_floor
			case 131072: // FrostyFoothills - facility_floor
				return SurfaceType.Stone;
			case 512:	// Bayou - facility_floor
				return SurfaceType.Tile;
			case 1024:	// Bayou - wood_planks
				return SurfaceType.Wood;
			case 4096:	// Bayou - rocks
				return SurfaceType.Marsh;
			case 8192:	// Bayou - swamp
				return SurfaceType.Dock;
			case 16384:	// Bayou - metal_grating
				return SurfaceType.Stone;
			case 32768:	// Bayou - ice
			case 65536:	// FrostyFoothills - ice
				return SurfaceType.Ice;
		}

		// Unmatched masks return Grass directly rather than defaultSurface.
		return SurfaceType.Grass;
	}


}
