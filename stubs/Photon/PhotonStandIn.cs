// Stand-in for the Photon servers' side: reset, the unreachable-server setting, and what other players do in a test.
using System;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using UnityEngine;

public static class PhotonStandIn
{
	// Set by a test, or GAME_PHOTON_OFFLINE=1: the servers refuse connections and drop open ones.
	public static bool Refuse;
	static PhotonHandler handler;

	internal static bool Unreachable
	{
		get { return Refuse || Environment.GetEnvironmentVariable("GAME_PHOTON_OFFLINE") == "1"; }
	}

	public static void Reset()
	{
		Refuse = false;
		handler = null;
		PhotonNetwork.Reset();
		ChatServer.Reset();
		SupportClass.StopAll();
	}

	// A room that another player made, listed in the lobby.
	public static RoomInfo AddRoom(string name, Hashtable customProperties, int playerCount, byte maxPlayers)
	{
		return PhotonNetwork.AddRoom(name, customProperties, playerCount, maxPlayers);
	}

	public static void ChatMessage(string channelName, string sender, object message)
	{
		ChatServer.Publish(channelName, sender, message);
	}

	public static void ChatPrivateMessage(string sender, string target, object message)
	{
		ChatServer.PrivateMessage(sender, target, message);
	}

	public static void ChatStatus(string user, int status, object message)
	{
		ChatServer.SetStatus(user, status, message);
	}

	// The hidden object whose Update runs the client's side each frame, as PUN's own does.
	internal static void Drive()
	{
		if (handler != null) return;
		GameObject go = new GameObject("PhotonMono");
		UnityEngine.Object.DontDestroyOnLoad(go);
		handler = go.AddComponent<PhotonHandler>();
	}
}

class PhotonHandler : MonoBehaviour
{
	void Update()
	{
		PhotonNetwork.Service();
	}
}
