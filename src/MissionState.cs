/// <summary>
/// Mission progress states; COUNT, at three, follows READY, ACTIVE and COMPLETED.
/// </summary>
public enum MissionState
{
	READY,
	ACTIVE,
	COMPLETED,
	COUNT
}
