/// <summary>
/// Byte-sized join modes; the explicit 1 makes JoinOrRejoin 2 and RejoinOnly 3.
/// </summary>
public enum JoinMode : byte
{
	Default,
	CreateIfNotExists = 1,
	JoinOrRejoin,
	RejoinOnly
}
