/*
 * Platform hooks that build a platform configuration from client settings, create token clients,
 * and fetch player stats through a callback given a status code and the stats.
 */
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native.PInvoke;
using System;

namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

		TokenClient CreateTokenClient(bool reset);

		void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
	}
}
