/*
 * Backs up and restores a profile against a local DynamoDB server. The constructor starts the
 * server on a free port and publishes its address through GAME_DYNAMODB_URL before any test runs;
 * Dispose stops it and clears the variable. Each test signs in or out through Local.signedIn and
 * reads the outcome from the CloudMessage text on screen.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Start;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;
using Xunit;

public class CloudTests : IDisposable {
	Process dynalite;

	// A fresh DynamoDB server (dynalite from dynamodb/, with the game's table) for each test.
	public CloudTests() {
		// The dynamodb folder is found four levels above the test binaries' directory.
		string dir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../dynamodb"));
		// Node packages are installed only when node_modules is missing, so later runs skip the
		// install.
		if (!Directory.Exists(Path.Combine(dir, "node_modules"))) Process.Start(new ProcessStartInfo("npm", "ci --no-audit --no-fund") { WorkingDirectory = dir }).WaitForExit();
		// Binding port 0 lets the system pick a free loopback port; the listener is stopped at
		// once so that the server started below can take that port.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		dynalite = Process.Start(new ProcessStartInfo("node", "start.js " + port) { WorkingDirectory = dir, RedirectStandardOutput = true });
		// Reading the first output line waits until the server prints it; a line not starting with
		// ready fails the test before any request is made.
		Assert.StartsWith("ready", dynalite.StandardOutput.ReadLine());
		Environment.SetEnvironmentVariable("GAME_DYNAMODB_URL", "http://127.0.0.1:" + port + "/");
	}

	public void Dispose() {
		// Clearing the variable keeps later tests in the process from using a server that no
		// longer runs.
		dynalite.Kill();
		Environment.SetEnvironmentVariable("GAME_DYNAMODB_URL", null);
	}

	/// <summary>
	/// Presses a cloud button, clicks CloudPrompt/Accept twice and returns the screen listing, in
	/// which the tests look for the CloudMessage text.
	/// </summary>
	static string Cloud(string button) {
		Commands.Run("click " + button);
		Commands.Run("click CloudPrompt/Accept");
		Commands.Run("click CloudPrompt/Accept");
		return Commands.Run("show");
	}

	[Fact]
	public void BackupThenRestoreOnAClearedProfile() {
		Boot.Fresh();
		Engine.Run(1f);
		Local.signedIn = true;
		// The first clothing id still locked, so that unlocking it is a change only the restore
		// can bring back.
		string item = Array.Find(PrefabFactory.Instance().ClothingIds(), id => !Clothing.IsIdUnlocked(id));
		Clothing.UnlockId(item);
		GameController.numCoins = 321;
		GameController.numGems = 12;
		GameController.speedLevel = 2;
		Assert.Contains("CloudMessage/Message: Your items were backed up.", Cloud("Backup"));

		// A second fresh boot stands in for a cleared profile; the item and the counts can then
		// come back only from the cloud copy.
		Boot.Fresh();
		Engine.Run(1f);
		Local.signedIn = true;
		Assert.False(Clothing.IsIdUnlocked(item));
		Assert.Contains("CloudMessage/Message: Your items were restored.", Cloud("Restore"));
		Assert.True(Clothing.IsIdUnlocked(item));
		Assert.Equal(new[] { 321, 12, 2 }, new[] { PlayerPrefs.GetInt("numCoins"), PlayerPrefs.GetInt("numGems"), PlayerPrefs.GetInt("speedLevel") });
		Commands.Run("click Leaderboards");
		Assert.Contains("ShowLeaderboardUI", Social.requests);
	}

	[Fact]
	public void RestoreStopsWhenSignInFailsOrNothingIsStored() {
		Boot.Fresh();
		Engine.Run(1f);
		// Signed out, the restore must stop at sign-in; the message is dismissed with OK before
		// the second try.
		Local.signedIn = false;
		Assert.Contains("CloudMessage/Message: Sign-in failed.", Cloud("Restore"));
		Local.signedIn = true;
		Commands.Run("click CloudMessage/OK");
		Assert.Contains("CloudMessage/Message: No backup was found.", Cloud("Restore"));
	}
}
