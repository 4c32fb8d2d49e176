// The Unity host's part of a run of the game's scripts, and no more: it sets the scene list, creates
// the objects the scenes would hold with the real src/ components on them, runs frames, and delivers
// messages and triggers. The match server runs in the same process, as the game's server would.
// Arguments: custom_id=... cards=1,2,3 other_custom_id=... other_cards=4,5 and the match server's
// launch settings (game_id=5 title_secret_key=... server_host_port=7800 ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

static class Program
{
	/// <summary>
	/// Command-line arguments kept for Arg; each is read as a key=value pair.
	/// </summary>
	static string[] args;

	static void Main(string[] commandLine)
	{
		args = commandLine;
		PlayfabServerSettings settings = PlayfabServerSettings.Instance;
		// The secret key is only reported as set or unset, so its value never reaches the log.
		Console.WriteLine("== launch settings: game_id=" + settings.GameId + " playfab_run=" + settings.isPlayFabRun
			+ " host=" + settings.ServerHostDomain + ":" + settings.ServerHostPort + " title_id=" + PlayFabSettings.TitleId
			+ " secret_key=" + (string.IsNullOrEmpty(PlayFabSettings.DeveloperSecretKey) ? "unset" : "set"));
		PlayFabStandIn.RegisterGameServer(settings.GameId.ToString(), settings.ServerHostDomain, settings.ServerHostPort);

		Console.WriteLine("== the other player's device");
		// The first device: new scene objects and managers, over the same static PlayFab store
		// that the second device will use.
		PlayFabClientManager client = OpenClient();
		LogIn(Arg("other_custom_id", "other"));
		string otherPlayFabId = client.playFabId;
		client.SaveHand(Cards("other_cards", "4,5"), () => Console.WriteLine("hand saved"), Console.WriteLine);
		client.MatchMake((host, port, ticket, lobby) => Console.WriteLine("match found in lobby " + lobby), Console.WriteLine);

		Console.WriteLine("== the player's device");
		client = OpenClient();
		LogIn("");
		LogIn(Arg("custom_id", "player"));
		Console.WriteLine("playFabId=" + client.playFabId + " analytics user=" + AnalyticsManager.instance.userID
			+ " scene=" + SceneManager.GetActiveScene().name);
		// Loading before any save exercises the path where the hand is missing.
		client.LoadHand(PrintHand, () => Console.WriteLine("no hand saved yet"), Console.WriteLine);
		client.SaveHand(Cards("cards", "1,2,3"), () => Console.WriteLine("hand saved"), Console.WriteLine);
		client.LoadHand(PrintHand, () => Console.WriteLine("no hand saved"), Console.WriteLine);
		// Uses the id captured from the first device, so LoadOtherPlayersHand reads that player's
		// stored hand.
		client.SetOtherPlayer(otherPlayFabId);
		client.LoadOtherPlayersHand(PrintHand, () => Console.WriteLine("other player has no hand"), Console.WriteLine);
		// This takes the lobby's second and last slot; a third MatchMake would find no lobby with
		// room.
		client.MatchMake((host, port, ticket, lobby) => Console.WriteLine("match found: " + host + ":" + port + " lobby " + lobby),
			Console.WriteLine);

		SceneManager.LoadScene("OpeningScene");
		UnityHost.Step();
		// Labels lists the buttons drawn in the last GUI pass that Step ran.
		Console.WriteLine("opening scene shows: " + string.Join(", ", UnityHost.Labels));
		// The click is only stored input. The next Step's pass consumes it if a button with
		// exactly this label is drawn, and drops it otherwise.
		UnityHost.Click("Go to playfab match");
		UnityHost.Step();
		Console.WriteLine("scene=" + SceneManager.GetActiveScene().name + " isPlayFabMatch=" + client.isPlayFabMatch);

		Console.WriteLine("== match server");
		GameObject serverObject = new GameObject("MatchServer");
		// LoadScene destroys every object not marked this way, so without it the server would not
		// survive the switch to the match scene.
		UnityEngine.Object.DontDestroyOnLoad(serverObject);
		PlayFabGameServerManager server = serverObject.AddComponent<PlayFabGameServerManager>();
		NetworkClient connection = new NetworkClient();
		client.SendMatchMakingTicketToServer();
		// Set by Serve when AddPlayer returns, then passed back in so the quit request can name
		// the player.
		string player = null;
		// Serve runs as a coroutine owned by the server, and it delivers whatever the client has
		// sent to this connection so far.
		UnityHost.StepUntil(server.StartCoroutine(Serve(server, connection, id => player = id)));

		Console.WriteLine("== match scene");
		RunMatch();

		Console.WriteLine("== player quits (Shift+Q)");
		UnityHost.HoldKeys(KeyCode.LeftShift, KeyCode.Q);
		UnityHost.Step();
		// A second Serve only sees messages sent after the first one, because each run clears the
		// sent list.
		UnityHost.StepUntil(server.StartCoroutine(Serve(server, connection, id => player = id, player)));
	}

	static string Arg(string key, string fallback)
	{
		// Only arguments that split into exactly two parts count, so a value that contains '='
		// falls back. For duplicate keys, the first one wins. For example, cards=1,2,3 gives
		// "1,2,3".
		return args.Select(a => a.Split('=')).Where(kv => kv.Length == 2 && kv[0] == key).Select(kv => kv[1]).DefaultIfEmpty(fallback).First();
	}

	static CardData[] Cards(string key, string fallback)
	{
		// "1,2,3" gives three cards with cardID 1, 2 and 3 and the default unitType. int.Parse
		// throws on any part that is not a number, including an empty one.
		return Arg(key, fallback).Split(',').Select(id => new CardData { cardID = int.Parse(id) }).ToArray();
	}

	static void PrintHand(PlayerData data)
	{
		Console.WriteLine("hand of " + data.customId + " (" + data.playFabId + "): cards " + string.Join(",", data.cards.Select(c => c.cardID)));
	}

	// A new device: the build's scenes, and the opening scene's objects.
	static PlayFabClientManager OpenClient()
	{
		// Scene order sets the build indexes: OpeningScene 0, DeckSelection 1, MatchScene 2.
		UnityHost.SetScenes("OpeningScene", "DeckSelection", "MatchScene");
		new GameObject("OpeningScene").AddComponent<OpeningSceneController>();
		GameObject managers = new GameObject("Managers");
		managers.AddComponent<AnalyticsManager>();
		return managers.AddComponent<PlayFabClientManager>();
	}

	static void LogIn(string customId)
	{
		// Lets the new objects draw the login screen once before any input is given.
		UnityHost.Step();
		// Typed text is taken by the next TextField drawn, and the click by the next matching
		// button. The Step after them is the pass that reads both; input left unused is dropped at
		// the end of the pass.
		UnityHost.Type(customId);
		UnityHost.Click("Login");
		UnityHost.Step();
		Console.WriteLine("login as '" + customId + "': scene=" + SceneManager.GetActiveScene().name);
	}

	// The server's side of the connection: each message the client sent, delivered by type.
	static IEnumerator Serve(PlayFabGameServerManager server, NetworkClient connection, Action<string> joined, string player = null)
	{
		// Copies and clears the list first, so each message is handled by one Serve run only.
		List<(short msgType, byte[] bytes)> messages = connection.sent.ToList();
		connection.sent.Clear();
		foreach ((short msgType, byte[] bytes) in messages)
		{
			if (msgType == NetworkMessages.PlayFabTicketRequest)
			{
				PlayFabTicketRequest request = new PlayFabTicketRequest();
				request.Deserialize(new NetworkReader(bytes));
				Result<string> added = server.AddPlayer(request.ticket);
				// Suspends the coroutine until the server's add call has finished.
				yield return added.Wait();
				Console.WriteLine("AddPlayer at " + UnityHost.time.ToString("0.0") + " s: " + (added.success ? added.value : added.errorMessage));
				// Hands the added id, which is null on failure, back to Main for the later quit.
				joined(added.value);
				server.LoadPlayerFromPlayfab(added.value, PrintHand, Console.WriteLine);
				server.SendHeartBeat();
			}
			else if (msgType == NetworkMessages.PlayFabQuitRequest)
			{
				Result removed = server.RemovePlayer(player);
				yield return removed.Wait();
				Console.WriteLine("RemovePlayer: " + (removed.success ? "released" : removed.errorMessage));
			}
		}
	}

	// Two units of ship 0 in lane 1, the faster one behind, and an enemy coming the other way. The
	// host's physics delivers OnTriggerEnter2D and OnTriggerExit2D while bodies overlap.
	static void RunMatch()
	{
		LaneController lane = new GameObject("Lane1").AddComponent<LaneController>();
		lane.id = 1;
		// Positions: front at x=0, tier 1; back 3 units behind it, tier 2; enemy at x=8, tier 1.
		// The tiers index GameConstants.UNIT_SPEEDS, giving 1 and 2 units per second.
		UnitController front = PlaceUnit(lane, 0, 0f, 1);
		UnitController back = PlaceUnit(lane, 0, -3f, 2);
		UnitController enemy = PlaceUnit(lane, 1, 8f, 1);
		UnitController[] units = { front, back, enemy };
		// Pairs are ordered, so each unit of a touching pair gets its own enter and exit message.
		HashSet<(UnitController, UnitController)> touching = new HashSet<(UnitController, UnitController)>();
		// At 0.1 s a frame, the 101 frames cover about ten seconds.
		UnityHost.deltaTime = 0.1f;
		for (int frame = 0; frame <= 100; frame++)
		{
			if (frame == 60)
			{
				Console.WriteLine("enemy destroyed");
				UnityEngine.Object.Destroy(enemy.gameObject);
			}
			UnityHost.Step();
			// The Unity null rule makes a destroyed unit false, so the enemy drops out of these
			// loops from frame 60 on.
			foreach (UnitController a in units.Where(u => u))
				foreach (UnitController b in units.Where(u => u && u != a))
				{
					// Bodies overlap when their centres are closer than half the two widths
					// summed. With both widths 1, that is (1+1)/2 = 1 unit.
					bool overlap = Math.Abs(a.transform.position.x - b.transform.position.x) < (a.bodyColliderWidth + b.bodyColliderWidth) / 2;
					if (overlap && touching.Add((a, b)))
						UnityHost.Deliver(a.gameObject, "OnTriggerEnter2D", b.gameObject.GetComponent<Collider2D>());
					else if (!overlap && touching.Remove((a, b)))
						UnityHost.Deliver(a.gameObject, "OnTriggerExit2D", b.gameObject.GetComponent<Collider2D>());
				}
			// Logs positions at frames 0, 10, …, 100, eleven lines in all.
			if (frame % 10 == 0)
				Console.WriteLine("frame " + frame + ": " + string.Join("  ", units.Where(u => u).Select(u => u.gameObject.name + " x=" + u.transform.position.x.ToString("0.00"))));
		}
	}

	static UnitController PlaceUnit(LaneController lane, int shipID, float x, int speedTier)
	{
		GameObject body = new GameObject("ship" + shipID + "-tier" + speedTier);
		UnitController unit = body.AddComponent<UnitController>();
		body.AddComponent<MovementController>();
		// Trigger delivery passes the other object's Collider2D, so each unit needs one.
		body.AddComponent<Collider2D>();
		unit.unitData = new UnitData { speedTier = speedTier };
		unit.shipID = shipID;
		unit.laneController = lane;
		unit.bodyColliderWidth = 1f;
		unit.transform.position = new Vector3(x, 0f, 0f);
		// Ship 1 spawns facing -x.
		if (shipID == 1)
			unit.transform.Rotate(new Vector3(0f, 180f, 0f));
		// A 180° turn about y makes Translate's +x step move the unit toward -x.
		return unit;
	}
}
