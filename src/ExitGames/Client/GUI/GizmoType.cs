/*
 * Four gizmo shapes, the wire and solid forms of sphere and cube.
 */
namespace ExitGames.Client.GUI
{
	public enum GizmoType
	{
		WireSphere,
		Sphere,
		WireCube,
		Cube
	}
}
