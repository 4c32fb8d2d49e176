/*
 * Runs the match server's manager beside a client in one process and checks launch settings,
 * adding and removing players by ticket, retries on failure, and error reports. Each test gets a
 * new client and server from the constructor; AddPlayer and RemovePlayer return results that the
 * tests wait on with StepUntil.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

// The match server runs in the test process, whose command line names no game, so its lobby is "0".
public class ServerTests
{
	readonly PlayFabClientManager client;
	readonly PlayFabGameServerManager server;

	public ServerTests()
	{
		PlayFabSettings.DeveloperSecretKey = "test-key";
		PlayFabStandIn.RegisterGameServer("0", "localhost", 7800);
		client = ClientTests.OpenClient();
		GameObject serverObject = new GameObject("MatchServer");
		// Keeps the server object alive through the scene loads that LogIn makes.
		UnityEngine.Object.DontDestroyOnLoad(serverObject);
		server = serverObject.AddComponent<PlayFabGameServerManager>();
	}

	string Ticket()
	{
		string ticket = null;
		client.MatchMake((host, port, matchTicket, lobby) => ticket = matchTicket, error => { });
		return ticket;
	}

	static int Failures(string prefix) => UnityHost.log.Count(line => line.StartsWith("Error: " + prefix));

	static string Launch(string arguments)
	{
		// Runs the built example in a child process and reads only the first line it prints.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll") + " " + arguments)
		{
			RedirectStandardOutput = true
		};
		using Process example = Process.Start(start);
		string firstLine = example.StandardOutput.ReadLine();
		example.Kill();
		return firstLine;
	}

	[Fact]
	public void LaunchSettingsComeFromTheCommandLine()
	{
		// Keys match without regard to case, a port that is not a number leaves the default, and
		// the secret key shows only as set or unset.
		Assert.Equal("== launch settings: game_id=12 playfab_run=True host=localhost:7777 title_id=T1 secret_key=set",
			Launch("--Game_ID=12 server_host_port=abc TITLE_SECRET_KEY=k title_id=T1"));
		Assert.Equal("== launch settings: game_id=0 playfab_run=False host=localhost:7777 title_id= secret_key=unset",
			Launch(""));
	}

	[Fact]
	public void AddedPlayerIsLoadedAndReleased()
	{
		string playFabId = ClientTests.LogIn(ClientTests.NewId());
		client.SaveHand(ClientTests.Cards(5, 6), null, Assert.Fail);
		Result<string> added = server.AddPlayer(Ticket());
		UnityHost.StepUntil(added.Wait());
		Assert.Equal(playFabId, added.value);

		PlayerData loaded = null;
		server.LoadPlayerFromPlayfab(added.value, data => loaded = data, Assert.Fail);
		Assert.Equal(new[] { 5, 6 }, loaded.cards.Select(c => c.cardID));
		server.SendHeartBeat();
		Assert.Contains("HeartBeat sent successfully", UnityHost.log);

		Ticket();
		// The lobby takes two tickets, so the third is refused until a player is removed.
		Assert.Null(Ticket());
		Result removed = server.RemovePlayer(playFabId);
		UnityHost.StepUntil(removed.Wait());
		Assert.True(removed.success);
		Assert.NotNull(Ticket());
	}

	[Fact]
	public void UnknownTicketsAndPlayersFailAfterSixAttempts()
	{
		Result<string> added = server.AddPlayer("made-up");
		UnityHost.StepUntil(added.Wait());
		Assert.Equal("Could not reach playfab servers", added.errorMessage);
		Assert.Throws<InvalidOperationException>(() => added.value);
		Assert.Equal(6, Failures("Add player failure"));
		// Six attempts take at least 63 s of host time, which the 100000-frame cap of StepUntil
		// (10000 s at 0.1 s a frame) covers.
		Assert.True(UnityHost.time >= 63);

		Result removed = server.RemovePlayer("not-in-lobby");
		UnityHost.StepUntil(removed.Wait());
		Assert.Equal("Could not reach playfab servers", removed.errorMessage);
		Assert.Equal(6, Failures("Remove player failure"));
		// Finished coroutines are dropped at the end of a Step, so none are left once both results
		// are in.
		Assert.Equal(0, UnityHost.RunningCoroutines);
	}

	[Fact]
	public void MissingHandsAndLobbiesAreReported()
	{
		string playFabId = ClientTests.LogIn(ClientTests.NewId());
		server.LoadPlayerFromPlayfab(playFabId, data => Assert.Fail("no hand"), error => Assert.Fail(error));
		Assert.Contains("Error: Always should be some player data before server accesses it", UnityHost.log);
		string failure = null;
		server.LoadPlayerFromPlayfab("unknown", data => Assert.Fail("unknown player"), error => failure = error);
		Assert.NotNull(failure);

		PlayfabServerSettings.Instance.GameId = 99;
		server.SendHeartBeat();
		// Reset at once because the settings instance outlives the test; 99 has no registered
		// lobby, so the heartbeat logs one error starting with #.
		PlayfabServerSettings.Instance.GameId = 0;
		Assert.Equal(1, Failures("#"));
	}
}
