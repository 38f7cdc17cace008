/*
 * Maps ground under a walker to footstep sounds. NavMaskToSurfaceType turns a navigation area mask
 * into a SurfaceType, reading the static level to choose snow over grass on MAP4.
 * SurfaceToGameSound then turns that type into one of a pair of step sounds.
 */
using UnityEngine;

public class FootstepZone : MonoBehaviour
{
	public static Level level;
	public static SurfaceType defaultSurface = SurfaceType.Grass;

	public SurfaceType surfaceType;

	/// <summary>
	/// A true tickTock gives variant 1 and a false one gives variant 2, so a caller that flips it
	/// each step alternates the pair. Metal and any type without its own case use the metal pair.
	/// </summary>
	public static GameSound SurfaceToGameSound( SurfaceType surface, bool tickTock )
	{
		switch( surface )
		{
			case SurfaceType.Grass:
				return tickTock ? GameSound.Gameplay_Step_Grass1 : GameSound.Gameplay_Step_Grass2;
			case SurfaceType.Snow:
				return tickTock ? GameSound.Gameplay_Step_Snow1 : GameSound.Gameplay_Step_Snow2;
			case SurfaceType.Sand:
				return tickTock ? GameSound.Gameplay_Step_Sand1 : GameSound.Gameplay_Step_Sand2;
			case SurfaceType.Tile:
				return tickTock ? GameSound.Gameplay_Step_Tile1 : GameSound.Gameplay_Step_Tile2;
			case SurfaceType.Wood:
				return tickTock ? GameSound.Gameplay_Step_Wood1 : GameSound.Gameplay_Step_Wood2;
			case SurfaceType.Stone:
				return tickTock ? GameSound.Gameplay_Step_Stone1 : GameSound.Gameplay_Step_Stone2;

			case SurfaceType.Marsh:
				return tickTock ? GameSound.Gameplay_Step_Marsh1 : GameSound.Gameplay_Step_Marsh2;
			case SurfaceType.Dock:
				return tickTock ? GameSound.Gameplay_Step_Dock1 : GameSound.Gameplay_Step_Dock2;
			case SurfaceType.Ice:
				return tickTock ? GameSound.Gameplay_Step_Ice1 : GameSound.Gameplay_Step_Ice2;

			default:
				return tickTock ? GameSound.Gameplay_Step_Metal1 : GameSound.Gameplay_Step_Metal2;
		}
	}

	public static SurfaceType NavMaskToSurfaceType( int mask )
	{
		// Only exact values match. A mask that combines several of these bits, zero, or any
		// unlisted value falls through to Grass.
		switch( mask )
		{
			case 16:	// SunnyMeadows - default_surface
				// level is static and shared by every caller, so it must hold the current map
				// before this lookup for the snow choice to apply.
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
				return SurfaceType.Stone;
			case 8192:	// Bayou - swamp
				return SurfaceType.Marsh;
			case 16384:	// Bayou - metal_grating
				return SurfaceType.Dock;
			case 32768:	// Bayou - ice
			case 65536:	// FrostyFoothills - ice
				return SurfaceType.Ice;
		}

		return SurfaceType.Grass;
	}


}
