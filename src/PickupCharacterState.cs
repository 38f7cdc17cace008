/// <summary>
/// Character movement states, from Idle at zero through Jumping at four.
/// </summary>
public enum PickupCharacterState
{
	Idle,
	Walking,
	Trotting,
	Running,
	Jumping
}
