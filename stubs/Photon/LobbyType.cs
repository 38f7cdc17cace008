public enum LobbyType : byte
{
	/// <summary>
	/// Values are explicit and skip 1, so do not renumber them.
	/// </summary>
	Default = 0,
	SqlLobby = 2,
	AsyncRandomLobby = 3
}
