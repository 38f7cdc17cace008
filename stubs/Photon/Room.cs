// Stand-in for PUN's rooms, players and their options: the rooms that the in-process server keeps.
using ExitGames.Client.Photon;

public enum CloudRegionCode { us }

public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnected }

public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerTimeout }

public class AuthenticationValues
{
	public string UserId { get; set; }
}

public class TypedLobby
{
	public string Name;
	public LobbyType Type;
}

public class RoomOptions
{
	public bool isOpen = true;
	public bool isVisible = true;
	public byte maxPlayers;
	public bool PublishUserId;
	public Hashtable customRoomProperties;
	public string[] CustomRoomPropertiesForLobby;
}

public class PhotonPlayer
{
	public int ID;
	public readonly bool IsLocal;
	public string NickName;
	public string UserId;
	public Hashtable CustomProperties = new Hashtable();

	public PhotonPlayer(bool isLocal, int id, string nickName)
	{
		IsLocal = isLocal;
		ID = id;
		NickName = nickName;
	}

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		// Changes apply at once without reaching a server; a null value removes the key, as in
		// PUN.
		PhotonNetwork.Merge(CustomProperties, propertiesToSet);
		if (PhotonNetwork.inRoom)
			PhotonNetwork.Notify("OnPhotonPlayerPropertiesChanged", (object)new object[] { this, propertiesToSet });
	}

	public override string ToString()
	{
		return string.Format("#{0:00} '{1}'", ID, NickName);
	}
}

public class RoomInfo
{
	public string Name { get; protected set; }
	public Hashtable CustomProperties { get; protected set; }
	public bool IsOpen { get; set; }
	public bool IsVisible { get; set; }
	public byte MaxPlayers { get; protected set; }
	public int PlayerCount { get; internal set; }
	public bool removedFromList { get; internal set; }
	internal int lastActor;

	internal bool IsFull { get { return MaxPlayers > 0 && PlayerCount >= MaxPlayers; } }

	public override bool Equals(object other)
	{
		RoomInfo room = other as RoomInfo;
		return room != null && Name == room.Name;
	}

	public override int GetHashCode()
	{
		return Name.GetHashCode();
	}
}

public class Room : RoomInfo
{
	internal Room(string name, RoomOptions options, int playerCount)
	{
		// PublishUserId and CustomRoomPropertiesForLobby are ignored, so GetRoomList shows every
		// custom property, while PUN lists only those named for the lobby.
		options = options ?? new RoomOptions();
		Name = name;
		CustomProperties = new Hashtable();
		PhotonNetwork.Merge(CustomProperties, options.customRoomProperties);
		IsOpen = options.isOpen;
		IsVisible = options.isVisible;
		MaxPlayers = options.maxPlayers;
		PlayerCount = lastActor = playerCount;
	}

	public Hashtable customProperties { get { return CustomProperties; } }
}
