/// <summary>
/// Which transform parts to serialize, from position alone up to all.
/// </summary>
public enum OnSerializeTransform
{
	OnlyPosition,
	OnlyRotation,
	OnlyScale,
	PositionAndRotation,
	All
}
