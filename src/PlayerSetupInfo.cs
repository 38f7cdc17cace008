using System;

/// <summary>
/// A player's look and name, sent to every client as JSON with the SetUpPlayer RPC.
/// </summary>
[Serializable]
public class PlayerSetupInfo
{
	public string headId;
	public string[] baseClothingIds;
	public string name;
}
