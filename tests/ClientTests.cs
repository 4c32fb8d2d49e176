/*
 * Drives the client side through the host loop: each test builds a fresh device, signs in through
 * the login GUI, and checks sign-in, saved hands, matchmaking and the messages sent to the match
 * server. OpenClient and LogIn are also used by ServerTests. Callbacks are asserted right after
 * the call returns, with no Step between, so they are expected to have run by then.
 */
using System;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

public class ClientTests
{
	// A new device in its opening scene, where the two managers sit on one object.
	internal static PlayFabClientManager OpenClient()
	{
		// SetScenes destroys every object, empties the client list and the log, and goes back to
		// scene 0, so nothing left by an earlier test is seen here.
		UnityHost.SetScenes("OpeningScene", "DeckSelection", "MatchScene");
		// At 0.1 s a frame, ten Steps make one second of host time.
		UnityHost.deltaTime = 0.1f;
		GameObject managers = new GameObject("Managers");
		managers.AddComponent<AnalyticsManager>();
		return managers.AddComponent<PlayFabClientManager>();
	}

	// Types the id into the login screen and clicks "Login".
	internal static string LogIn(string customId)
	{
		// Reloading the opening scene brings the login screen back even after an earlier sign-in
		// moved on; the typed text and the click are read by the OnGUI pass of the one Step.
		SceneManager.LoadScene("OpeningScene");
		UnityHost.Type(customId);
		UnityHost.Click("Login");
		UnityHost.Step();
		return PlayFabClientManager.Instance.playFabId;
	}

	/// <summary>
	/// New on each call, so each test uses an id no other test has used.
	/// </summary>
	internal static string NewId() => Guid.NewGuid().ToString("N");

	internal static CardData[] Cards(params int[] ids) => ids.Select(id => new CardData { cardID = id }).ToArray();

	[Fact]
	public void LoginScreenSignsInAndOpensDeckSelection()
	{
		PlayFabClientManager client = OpenClient();
		// An empty id must fail: a null id, an Error line in the log, and no change of scene.
		Assert.Null(LogIn(""));
		Assert.Contains(UnityHost.log, line => line.StartsWith("Error:"));
		Assert.Equal("OpeningScene", SceneManager.GetActiveScene().name);

		string playFabId = LogIn(NewId());
		Assert.NotNull(playFabId);
		Assert.NotNull(client.sessionTicket);
		Assert.Equal(playFabId, AnalyticsManager.instance.userID);
		Assert.Equal("DeckSelection", SceneManager.GetActiveScene().name);
		// Unity's bool conversion on the object: the manager is still alive after the scene
		// change.
		Assert.True(client);
	}

	[Fact]
	public void OwnHandIsSavedAndLoaded()
	{
		PlayFabClientManager client = OpenClient();
		// Loading before any sign-in throws instead of calling either callback.
		Assert.Throws<InvalidOperationException>(() => client.LoadHand(null, null, null));
		string customId = NewId();
		string playFabId = LogIn(customId);
		bool noHand = false;
		// A fresh account has no hand, so only the second callback may run.
		client.LoadHand(data => Assert.Fail("no hand was saved"), () => noHand = true, Assert.Fail);
		Assert.True(noHand);

		client.SaveHand(Cards(3, 7), null, Assert.Fail);
		PlayerData loaded = null;
		client.LoadHand(data => loaded = data, null, Assert.Fail);
		Assert.Equal(new[] { 3, 7 }, loaded.cards.Select(c => c.cardID));
		Assert.Equal(playFabId, loaded.playFabId);
		Assert.Equal(customId, loaded.customId);
	}

	[Fact]
	public void OtherPlayersHandIsLoadedById()
	{
		PlayFabClientManager client = OpenClient();
		string other = LogIn(NewId());
		client.SaveHand(Cards(11, 12), null, Assert.Fail);
		// Signing in again makes the client a different player, and with no other player set yet,
		// loading theirs throws.
		LogIn(NewId());
		Assert.Throws<InvalidOperationException>(() => client.LoadOtherPlayersHand(null, null, null));

		client.SetOtherPlayer(other);
		PlayerData loaded = null;
		client.LoadOtherPlayersHand(data => loaded = data, null, Assert.Fail);
		Assert.Equal(other, loaded.playFabId);
		Assert.Equal(new[] { 11, 12 }, loaded.cards.Select(c => c.cardID));

		client.SetOtherPlayer("unknown");
		string error = null;
		client.LoadOtherPlayersHand(data => Assert.Fail("unknown player"), null, e => error = e);
		Assert.NotNull(error);
	}

	[Fact]
	public void MatchmakingFindsTheRegisteredServerUntilItsLobbyIsFull()
	{
		PlayFabStandIn.RegisterGameServer("0", "localhost", 7800);
		PlayFabClientManager client = OpenClient();
		LogIn(NewId());
		string found = null;
		client.MatchMake((host, port, ticket, lobby) => found = host + ":" + port + " " + lobby + " " + !string.IsNullOrEmpty(ticket), Assert.Fail);
		Assert.Equal("localhost:7800 0 True", found);

		// One Step draws the opening screen, so Labels holds the buttons it showed.
		SceneManager.LoadScene("OpeningScene");
		UnityHost.Step();
		Assert.Contains("Go to playfab match", UnityHost.Labels);
		UnityHost.Click("Go to playfab match");
		UnityHost.Step();
		Assert.Equal("MatchScene", SceneManager.GetActiveScene().name);
		Assert.True(client.isPlayFabMatch);
		SceneManager.LoadScene("OpeningScene");
		// The click is set before the Step and read during that Step's OnGUI pass.
		UnityHost.Click("None playfab test game");
		UnityHost.Step();
		Assert.Equal("MatchScene", SceneManager.GetActiveScene().name);
		Assert.False(client.isPlayFabMatch);

		// The lobby takes a second match; the third attempt is refused with the message asserted
		// below.
		client.MatchMake((host, port, ticket, lobby) => { }, Assert.Fail);
		string error = null;
		client.MatchMake((host, port, ticket, lobby) => Assert.Fail("the lobby is full"), e => error = e);
		Assert.Equal("Failed to find a match", error);
	}

	[Fact]
	public void TicketAndQuitRequestGoToTheServer()
	{
		PlayFabStandIn.RegisterGameServer("0", "localhost", 7800);
		PlayFabClientManager client = OpenClient();
		string playFabId = LogIn(NewId());
		client.MatchMake((host, port, ticket, lobby) => { }, Assert.Fail);
		// Sending needs a NetworkClient, and SetScenes cleared them all.
		Assert.Throws<InvalidOperationException>(() => client.SendMatchMakingTicketToServer());

		NetworkClient connection = new NetworkClient();
		client.SendMatchMakingTicketToServer();
		(short msgType, byte[] bytes) = Assert.Single(connection.sent);
		Assert.Equal(NetworkMessages.PlayFabTicketRequest, msgType);
		PlayFabTicketRequest request = new PlayFabTicketRequest();
		request.Deserialize(new NetworkReader(bytes));
		Assert.Equal(client.matchMakingTicket, request.ticket);
		Assert.Equal(playFabId, request.playFabId);

		// Keys are held for one Step only, since Step clears them at its end; Shift with Q makes
		// the client send the quit request.
		UnityHost.HoldKeys(KeyCode.LeftShift, KeyCode.Q);
		UnityHost.Step();
		Assert.Equal(NetworkMessages.PlayFabQuitRequest, connection.sent.Last().msgType);
	}
}
