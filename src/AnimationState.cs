/// <summary>
/// Four animation states: idle or running, each with or without shooting.
/// </summary>
public enum AnimationState
{
	IDLE,
	IDLE_SHOOT,
	RUN,
	RUN_SHOOT
}
