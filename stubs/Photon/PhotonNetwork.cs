// Stand-in for PUN's PhotonNetwork: an in-process game server where this program is the only real player.
using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.StandIn;

public static class PhotonNetwork
{
	const short GameDoesNotExist = 32758, NoRandomMatchFound = 32760, GameClosed = 32764, GameFull = 32765, GameIdAlreadyExists = 32766;

	public static string gameVersion;
	public static float BackgroundTimeout;
	public static AuthenticationValues AuthValues;
	public static bool isMessageQueueRunning;
	public static PhotonPlayer player { get; private set; }
	public static Room room { get; private set; }
	public static bool insideLobby { get; private set; }

	static ClientState state;
	static bool offline;
	static float nextSerialize;
	static int lastViewId, lastSceneViewId;
	static readonly List<Room> rooms = new List<Room>();
	static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	static readonly List<GameObject> instantiated = new List<GameObject>();
	static readonly Inbox inbox = new Inbox();
	static readonly Dictionary<Type, MethodInfo[]> methods = new Dictionary<Type, MethodInfo[]>();

	internal static void Reset()
	{
		gameVersion = null;
		BackgroundTimeout = 0f;
		AuthValues = null;
		isMessageQueueRunning = true;
		player = new PhotonPlayer(true, -1, string.Empty);
		room = null;
		insideLobby = false;
		state = ClientState.PeerCreated;
		offline = false;
		nextSerialize = 0f;
		lastViewId = lastSceneViewId = 0;
		rooms.Clear();
		views.Clear();
		instantiated.Clear();
		inbox.Clear();
	}

	public static string playerName
	{
		get { return player.NickName; }
		set { player.NickName = value; }
	}

	/// <summary>
	/// Unity's local Time.time, not a server timestamp as in PUN, so it starts near zero and no
	/// clock is shared with anyone.
	/// </summary>
	public static double time { get { return Time.time; } }
	public static bool inRoom { get { return room != null; } }
	public static bool connected { get { return offline || state == ClientState.ConnectedToMaster || state == ClientState.Joining || state == ClientState.Joined || state == ClientState.Leaving; } }
	public static bool connectedAndReady { get { return offline || state == ClientState.ConnectedToMaster || state == ClientState.Joined; } }
	/// <summary>
	/// Every room here holds only this client, so it is master whenever in a room or offline; PUN
	/// picks the lowest actor number among several players.
	/// </summary>
	public static bool isMasterClient { get { return offline || inRoom; } }
	public static PhotonPlayer masterClient { get { return inRoom ? player : null; } }
	/// <summary>
	/// Only the local player is listed; the players counted in rooms that a test adds never appear
	/// here.
	/// </summary>
	public static PhotonPlayer[] playerList { get { return inRoom ? new[] { player } : new PhotonPlayer[0]; } }

	public static ClientState connectionStateDetailed
	{
		get
		{
			if (offline) return inRoom ? ClientState.Joined : ClientState.ConnectedToMaster;
			return state == ClientState.ConnectedToMaster && insideLobby ? ClientState.JoinedLobby : state;
		}
	}

	public static int countOfPlayersInRooms
	{
		get
		{
			int count = 0;
			foreach (Room r in rooms) count += r.PlayerCount;
			return count;
		}
	}

	public static int countOfPlayers { get { return countOfPlayersInRooms + (connected && !offline && !inRoom ? 1 : 0); } }

	// PUN's offline mode: no server; rooms are local and their callbacks come at once.
	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			if (value == offline) return;
			if (value && connected)
			{
				Debug.LogError("Can't start OFFLINE mode while connected!");
				return;
			}
			if (inRoom) LeaveCurrentRoom();
			offline = value;
			state = ClientState.PeerCreated;
			if (value) Send("OnConnectedToMaster");
		}
	}

	/// <summary>
	/// The region argument is ignored; the connection is answered on a later frame, and fails when
	/// the servers are set unreachable.
	/// </summary>
	public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
	{
		if (offline)
		{
			Debug.LogWarning("ConnectToRegion() is not possible in offline mode.");
			return false;
		}
		if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectToRegion() failed: already connected or connecting (" + state + ").");
			return false;
		}
		PhotonNetwork.gameVersion = gameVersion;
		state = ClientState.ConnectingToMasterserver;
		Later(() =>
		{
			if (state != ClientState.ConnectingToMasterserver) return;
			if (PhotonStandIn.Unreachable)
			{
				state = ClientState.Disconnected;
				Send("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				Send("OnDisconnectedFromPhoton");
				return;
			}
			state = ClientState.ConnectedToMaster;
			player.UserId = AuthValues != null ? AuthValues.UserId : Guid.NewGuid().ToString();
			Send("OnConnectedToPhoton");
			if (state == ClientState.ConnectedToMaster) Send("OnConnectedToMaster");
		});
		return true;
	}

	public static void Disconnect()
	{
		if (offline)
		{
			bool wasInRoom = inRoom;
			offlineMode = false;
			if (wasInRoom) Send("OnLeftRoom");
			Send("OnDisconnectedFromPhoton");
			return;
		}
		if (state == ClientState.PeerCreated || state == ClientState.Disconnected) return;
		bool leftRoom = inRoom;
		if (leftRoom) LeaveCurrentRoom();
		insideLobby = false;
		state = ClientState.Disconnected;
		Later(() =>
		{
			if (leftRoom) Send("OnLeftRoom");
			Send("OnDisconnectedFromPhoton");
		});
	}

	public static bool JoinLobby()
	{
		if (offline || state != ClientState.ConnectedToMaster) return false;
		Later(() =>
		{
			if (state != ClientState.ConnectedToMaster || insideLobby) return;
			insideLobby = true;
			Send("OnJoinedLobby");
			Send("OnReceivedRoomListUpdate");
		});
		return true;
	}

	public static RoomInfo[] GetRoomList()
	{
		List<RoomInfo> list = new List<RoomInfo>();
		if (insideLobby)
			foreach (Room r in rooms)
				if (r.IsVisible) list.Add(r);
		return list.ToArray();
	}

	/// <summary>
	/// typedLobby and expectedUsers are ignored in this stub, while PUN uses them for the lobby and
	/// for reserved slots.
	/// </summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
	{
		return Matchmake("CreateRoom", () =>
		{
			string name = roomName ?? Guid.NewGuid().ToString();
			if (rooms.Exists(r => r.Name == name)) return Failure("OnPhotonCreateRoomFailed", GameIdAlreadyExists, "A game with this name exists already.");
			Room created = new Room(name, roomOptions, 0);
			if (!offline) rooms.Add(created);
			return Enter(created, true);
		});
	}

	public static bool JoinRoom(string roomName, string[] expectedUsers = null)
	{
		return Matchmake("JoinRoom", () =>
		{
			if (offline) return Enter(new Room(roomName, null, 0), false);
			Room found = rooms.Find(r => r.Name == roomName);
			if (found == null) return Failure("OnPhotonJoinRoomFailed", GameDoesNotExist, "Game does not exist.");
			if (!found.IsOpen) return Failure("OnPhotonJoinRoomFailed", GameClosed, "Game closed.");
			if (found.IsFull) return Failure("OnPhotonJoinRoomFailed", GameFull, "Game full.");
			return Enter(found, false);
		});
	}

	/// <summary>
	/// typedLobby, sqlLobbyFilter and expectedUsers are ignored, so an SQL lobby filter matches
	/// every room.
	/// </summary>
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
	{
		return Matchmake("JoinRandomRoom", () =>
		{
			if (offline) return Enter(new Room(null, null, 0), false);
			List<Room> matches = rooms.FindAll(r => r.IsOpen && r.IsVisible && !r.IsFull && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers) && Matches(r.CustomProperties, expectedCustomRoomProperties));
			if (matches.Count == 0) return Failure("OnPhotonRandomJoinFailed", NoRandomMatchFound, "No match found.");
			return Enter(matches[matchingType == MatchmakingMode.RandomMatching ? UnityEngine.Random.Range(0, matches.Count) : 0], false);
		});
	}

	public static bool LeaveRoom()
	{
		if (!inRoom)
		{
			Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room.");
			return false;
		}
		if (offline)
		{
			LeaveCurrentRoom();
			Send("OnLeftRoom");
			return true;
		}
		state = ClientState.Leaving;
		Later(() =>
		{
			if (state != ClientState.Leaving) return;
			LeaveCurrentRoom();
			state = ClientState.ConnectedToMaster;
			Send("OnLeftRoom");
			Send("OnConnectedToMaster");
		});
		return true;
	}

	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		player.SetCustomProperties(customProperties);
	}

	/// <summary>
	/// Nothing is sent; it only reports whether a connection to the servers is open.
	/// </summary>
	public static bool SendOutgoingCommands()
	{
		return connected && !offline;
	}

	/// <summary>
	/// The group argument is ignored.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
	{
		return Spawn(prefabName, position, rotation, data, false);
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!isMasterClient)
		{
			Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
			return null;
		}
		return Spawn(prefabName, position, rotation, data, true);
	}

	/// <summary>
	/// Destroys the object locally only, with none of PUN's checks for a PhotonView and ownership,
	/// and with no event to other clients.
	/// </summary>
	public static void Destroy(GameObject targetGo)
	{
		instantiated.Remove(targetGo);
		UnityEngine.Object.Destroy(targetGo);
	}

	static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, bool sceneObject)
	{
		if (!inRoom)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
			return null;
		}
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
			return null;
		}
		// The ids go on the prefab's views for the copy to take (its Awake registers them), then come off again.
		PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
		foreach (PhotonView view in prefabViews)
		{
			view.viewID = AllocateViewId(sceneObject);
			view.ownerId = sceneObject ? 0 : player.ID;
			view.instantiationData = data;
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView view in prefabViews)
		{
			view.viewID = view.ownerId = 0;
			view.instantiationData = null;
		}
		instantiated.Add(go);
		PhotonMessageInfo info = new PhotonMessageInfo(player, time, go.GetComponent<PhotonView>());
		foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
			Call(behaviour, "OnPhotonInstantiate", new object[] { info });
		return go;
	}

	static int AllocateViewId(bool sceneObject)
	{
		int id;
		do id = sceneObject ? ++lastSceneViewId : player.ID * 1000 + ++lastViewId;
		while (views.ContainsKey(id));
		return id;
	}

	internal static void Register(PhotonView view)
	{
		if (view.viewID != 0) views[view.viewID] = view;
	}

	internal static void Unregister(PhotonView view)
	{
		PhotonView registered;
		if (views.TryGetValue(view.viewID, out registered) && registered == view) views.Remove(view.viewID);
	}

	internal static PhotonView FindView(int viewID)
	{
		PhotonView view;
		return views.TryGetValue(viewID, out view) && view != null ? view : null;
	}

	// An RPC runs here only for the targets this program plays: itself and, always, the master client.
	internal static void RPC(PhotonView view, string methodName, bool local, object[] parameters)
	{
		if (!inRoom)
		{
			Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
			return;
		}
		if (!local) return;
		parameters = parameters ?? new object[0];
		bool found = false;
		foreach (MonoBehaviour behaviour in view.GetComponents<MonoBehaviour>())
		{
			foreach (MethodInfo method in Methods(behaviour.GetType()))
			{
				if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true)) continue;
				ParameterInfo[] ps = method.GetParameters();
				object[] args = parameters;
				if (ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
				{
					args = new object[ps.Length];
					parameters.CopyTo(args, 0);
					args[parameters.Length] = new PhotonMessageInfo(player, time, view);
				}
				else if (ps.Length != parameters.Length) continue;
				bool fits = true;
				for (int i = 0; i < parameters.Length; i++)
					fits &= parameters[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(parameters[i]);
				if (!fits) continue;
				Invoke(method, behaviour, args);
				found = true;
				break;
			}
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute that takes " + parameters.Length + " argument(s).");
	}

	// PUN's callbacks go by name to every MonoBehaviour that has the method.
	internal static void Send(string methodName, params object[] args)
	{
		foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			if (behaviour != null) Call(behaviour, methodName, args);
	}

	internal static void Notify(string methodName, params object[] args)
	{
		if (offline) Send(methodName, args);
		else Later(() => Send(methodName, args));
	}

	// The most derived method of that name that takes these arguments, or none.
	internal static void Call(Component target, string methodName, object[] args)
	{
		MethodInfo fallback = null;
		foreach (MethodInfo method in Methods(target.GetType()))
		{
			if (method.Name != methodName) continue;
			int count = method.GetParameters().Length;
			if (count == args.Length)
			{
				Invoke(method, target, args);
				return;
			}
			if (count == 0 && fallback == null) fallback = method;
		}
		if (fallback != null) Invoke(fallback, target, null);
	}

	static MethodInfo[] Methods(Type type)
	{
		MethodInfo[] found;
		if (!methods.TryGetValue(type, out found))
		{
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			methods[type] = found = list.ToArray();
		}
		return found;
	}

	// An exception is logged and the other receivers still get the call, as the engine does with its messages.
	static void Invoke(MethodInfo method, object target, object[] args)
	{
		try
		{
			method.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			Engine.Errors.Add(e.InnerException);
			Console.Error.WriteLine("Exception: " + e.InnerException);
		}
	}

	// Create, join and join-random: at once in offline mode, else answered by the server on a later frame.
	static bool Matchmake(string operation, Func<bool> answer)
	{
		if (offline)
		{
			if (inRoom)
			{
				Debug.LogError(operation + " failed: already in a room.");
				return false;
			}
			return answer();
		}
		if (state != ClientState.ConnectedToMaster)
		{
			Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations (" + connectionStateDetailed + ").");
			return false;
		}
		state = ClientState.Joining;
		Later(() =>
		{
			if (state != ClientState.Joining) return;
			state = ClientState.ConnectedToMaster;
			answer();
		});
		return true;
	}

	static bool Failure(string callback, short code, string message)
	{
		Send(callback, (object)new object[] { code, message });
		return false;
	}

	static bool Enter(Room joined, bool created)
	{
		PhotonStandIn.Drive();
		room = joined;
		insideLobby = false;
		if (!offline) state = ClientState.Joined;
		joined.PlayerCount++;
		player.ID = ++joined.lastActor;
		if (created) Send("OnCreatedRoom");
		Send("OnJoinedRoom");
		return true;
	}

	static void LeaveCurrentRoom()
	{
		if (--room.PlayerCount <= 0 && rooms.Remove(room)) room.removedFromList = true;
		foreach (GameObject go in instantiated)
			if (go != null) UnityEngine.Object.Destroy(go);
		instantiated.Clear();
		room = null;
		player.ID = -1;
	}

	internal static void Merge(Hashtable target, Hashtable changes)
	{
		if (changes == null) return;
		foreach (KeyValuePair<object, object> pair in changes)
			if (pair.Value == null) target.Remove(pair.Key);
			else target[pair.Key] = pair.Value;
	}

	static bool Matches(Hashtable properties, Hashtable expected)
	{
		if (expected != null)
			foreach (KeyValuePair<object, object> pair in expected)
				if (!Equals(properties[pair.Key], pair.Value)) return false;
		return true;
	}

	internal static Room AddRoom(string name, Hashtable customProperties, int playerCount, byte maxPlayers)
	{
		RoomOptions options = new RoomOptions();
		options.customRoomProperties = customProperties;
		options.maxPlayers = maxPlayers;
		Room added = new Room(name, options, playerCount);
		rooms.Add(added);
		if (insideLobby) Later(() => Send("OnReceivedRoomListUpdate"));
		return added;
	}

	internal static void Later(Action action)
	{
		PhotonStandIn.Drive();
		inbox.Add(action);
	}

	// Each frame: the server's answers from earlier frames, a dropped connection, and the owner's views serialized.
	internal static void Service()
	{
		if (!isMessageQueueRunning) return;
		inbox.Run(() => isMessageQueueRunning);
		if (PhotonStandIn.Unreachable && !offline && connected)
		{
			if (inRoom) LeaveCurrentRoom();
			insideLobby = false;
			state = ClientState.Disconnected;
			Send("OnConnectionFail", DisconnectCause.DisconnectByServerTimeout);
			Send("OnDisconnectedFromPhoton");
		}
		if (inRoom && Time.time >= nextSerialize)
		{
			nextSerialize = Time.time + 0.1f;
			foreach (PhotonView view in new List<PhotonView>(views.Values))
				if (view != null && view.isMine) view.Serialize();
		}
	}
}

// Actions that come due on a later frame than the one that queued them.
class Inbox
{
	readonly List<KeyValuePair<int, Action>> items = new List<KeyValuePair<int, Action>>();

	public void Add(Action action)
	{
		lock (items) items.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
	}

	public void Run(Func<bool> open)
	{
		while (open())
		{
			Action action;
			lock (items)
			{
				if (items.Count == 0 || items[0].Key >= Time.frameCount) return;
				action = items[0].Value;
				items.RemoveAt(0);
			}
			action();
		}
	}

	public void Clear()
	{
		lock (items) items.Clear();
	}
}
