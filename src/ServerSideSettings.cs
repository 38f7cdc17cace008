using System;
using UnityEngine;

/// <summary>
/// The match settings. Our own come from the settings file (Resources "ServerSideSettings") and
/// are sent with every room we create; inside a room the room's copy, read by ParseRoomSettings,
/// is the current one. Empty zone arrays leave PlayAreaWall's own defaults in use.
/// </summary>
[Serializable]
public class ServerSideSettings
{
	public float weaponDropRate, clothingDropRate, consumableDropRate;
	public float extra_commonDropRate, extra_uncommonDropRate, extra_rareDropRate;
	public float extra_weaponDropRate, extra_clothingDropRate, extra_consumableDropRate;
	public float ammoDropRate, healthDropRate, grenadeDropRate;
	public float smgDropRate, shotgunDropRate, rifleDropRate;
	public float pistolDamageMultiplier, smgDamageMultiplier, shotgunDamageMultiplier, rifleDamageMultiplier;
	public float[] zoneDamages, zoneStartTimes, zoneShrinkTimes, zoneRadii;
	public bool lootSetupRecovery_onJoin, doJoinPrompts, allowTeamBasedModes, crossPlay, networkKeepAlive, chatKeepAlive;
	/// <summary>
	/// One value for each map (Level order).
	/// </summary>
	public int[] maxPlayers;
	public int maxGameLobbyCapacity;
	public bool popupAds;

	public static ServerSideSettings settings = JsonUtility.FromJson<ServerSideSettings>(Resources.Load<TextAsset>("ServerSideSettings").text);

	static ServerSideSettings roomSettings;

	public static ServerSideSettings CurrentSettings()
	{
		return PhotonNetwork.inRoom && roomSettings != null ? roomSettings : settings;
	}

	public static void ParseRoomSettings(string json)
	{
		roomSettings = JsonUtility.FromJson<ServerSideSettings>(json);
	}

	/// <summary>
	/// The map's player count, rounded down to whole teams of the game type (2 for duos, 4 for
	/// squads).
	/// </summary>
	public int MaxPlayers(int level, GameType gameType)
	{
		int teamSize = gameType == GameType.SQUAD ? 4 : gameType == GameType.DUO ? 2 : 1;
		return maxPlayers[level] / teamSize * teamSize;
	}

	public int MaxGameLobbyCapacity()
	{
		return maxGameLobbyCapacity;
	}

	public bool UsePopupAds()
	{
		return popupAds;
	}
}
