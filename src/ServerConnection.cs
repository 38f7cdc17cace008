/*
 * Server kinds a connection can target: master, game or name server.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public enum ServerConnection
{
	MasterServer,
	GameServer,
	NameServer
}
