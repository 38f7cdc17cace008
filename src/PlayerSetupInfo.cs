using System;

// A player's look and name, sent as JSON with the SetUpPlayer RPC.
[Serializable]
public class PlayerSetupInfo {
	public string headId;
	public string[] baseClothingIds;
	public string name;
}
