/// <summary>
/// Byte-sized recipient groups: Others is zero, All one, MasterClient two.
/// </summary>
public enum ReceiverGroup : byte
{
	Others,
	All,
	MasterClient
}
