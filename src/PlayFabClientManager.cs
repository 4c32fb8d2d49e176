/*
 * Keeps one client-side link to PlayFab and the match server that persists across scene loads. On
 * the first scene, an immediate-mode GUI logs the player in with a typed id, stores the returned
 * PlayFab id and session ticket, and loads DeckSelection. Later calls save or load the card hand
 * under the user-data key "hand", run matchmaking, and send the ticket or a quit request to the
 * server over the single UNET client. LoadHand needs a prior login through that GUI,
 * LoadOtherPlayersHand needs SetOtherPlayer, and SendMatchMakingTicketToServer needs a found match
 * and a connected client.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.Networking;


public class PlayFabClientManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake. Later copies destroy themselves, so callers reach the
    /// manager only through this property.
    /// </summary>
    public static PlayFabClientManager Instance { get; private set; }
    public string playFabId { get; private set; }
    /// <summary>
    /// Holds the text typed into the login field. It is both the custom id sent to Login and an
    /// extra value passed along when saving the hand.
    /// </summary>
    private string id = string.Empty;
	public string otherPlayerPlayFabId { get; private set; }
	public string sessionTicket { get; private set; }
	public string matchMakingTicket { get; private set; }
	public string matchMakingHost { get; private set; }
	/// <summary>
	/// Stays zero until MatchMake succeeds; OnGUI shows the match button only for a nonzero port
	/// together with a host.
	/// </summary>
	public int matchMakingPort { get; set; }
	public string matchID { get; set; }
	public bool isPlayFabMatch { get; private set; }
	
    void Awake()
    {
        if(Instance != null)
        {
            Debug.Log("Only one instance of PlayFabClientManager should exist");
            Destroy(gameObject);
            return;
        }

        Instance = this;
        PlayFabSettings.TitleId = "YOUR_PLAYFAB_TITLE_ID";
        // Keeps the manager and its stored ids alive across the LoadScene calls made from OnGUI.
        DontDestroyOnLoad(gameObject);
    }

    public void Login(string deviceID , Action<string, string> OnUserLoggedIn, Action<string> OnFailedToLogin)
    {
        // CreateAccount makes a first login with an unknown id register a new account instead of
        // failing.
        LoginWithCustomIDRequest loginRequest = new LoginWithCustomIDRequest()
        {
            CreateAccount = true,
            TitleId = PlayFabSettings.TitleId,
            CustomId = deviceID
        };

        // Login itself stores nothing; the caller's success callback must keep the PlayFab id and
        // ticket, as OnGUI does.
        PlayFabClientAPI.LoginWithCustomID(loginRequest, (resp) =>
        {
			if(OnUserLoggedIn !=null)
            {
                OnUserLoggedIn(resp.PlayFabId, resp.SessionTicket);
            }
        },
        (err) =>
        {
            if (OnFailedToLogin != null)
            {
                OnFailedToLogin(err.ErrorMessage);
            }
        });

    }

    public void SaveHand(CardData[] cards , Action OnHandSaved, Action<string> OnFailedToSaveHand)
    {
        // The hand is stored as one string under "hand", built from the cards plus playFabId and
        // id, so SaveHand should follow a login.
        UpdateUserDataRequest updateRequest = new UpdateUserDataRequest
        {
            Data = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "hand" , PlayerDataLoader.CreatePlayerDataForPlayfabStorage(cards,playFabId , id) }
                }
        };

        // Null callbacks are skipped; the trailing null is the request's custom data.
        PlayFabClientAPI.UpdateUserData(updateRequest, resp => {
            if (OnHandSaved != null)
                OnHandSaved();
        },
        err => {
            if (OnFailedToSaveHand != null)
            {
                OnFailedToSaveHand(err.ErrorMessage);
            }
        },
        null);   
    }

    public void LoadHand(Action<PlayerData> OnHandLoaded , Action OnNoHandSaved , Action<string> OnFailedToLoadHand)
    {
        if (string.IsNullOrEmpty(playFabId))
        {
            throw new InvalidOperationException("The player is not set so you can not load its hand");
        }

        // With no PlayFabId set, the request reads the signed-in player's own data, limited to the
        // "hand" key.
        var request = new GetUserDataRequest()
        {
            Keys = new System.Collections.Generic.List<string>()
            {
                { "hand" }
            }
        };

        PlayFabClientAPI.GetUserData(request, resp =>{
            if (resp.Data.ContainsKey("hand"))
            {
                string json = resp.Data["hand"].Value;
                MonoBehaviour.print(json);

                // JsonUtility fills a fresh PlayerData from the stored JSON and ignores keys it
                // doesn't recognise.
                PlayerData data = JsonUtility.FromJson<PlayerData>(json);

                if (OnHandLoaded != null)
                {
                    // An exception from the caller's handler is logged and then reported as no
                    // saved hand, so a stored hand that can't be applied is treated like a missing
                    // one.
                    try
                    {
                        OnHandLoaded(data);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message);

                        if (OnNoHandSaved != null)
                        {
                            OnNoHandSaved();
                        }
                    }
                    
                }
            }
            else if(OnNoHandSaved != null)
            {
                OnNoHandSaved();
            }},
            err=> { if (OnFailedToLoadHand != null)
            {
                OnFailedToLoadHand(err.ErrorMessage);
            }
          
            }
        );

        
    }

    public void LoadOtherPlayersHand(Action<PlayerData> OnHandLoaded, Action OnNoHandSaved, Action<string> OnFailedToLoadHand)
    {
        if (string.IsNullOrEmpty(otherPlayerPlayFabId))
        {
            throw new InvalidOperationException("The other player is not set so you can not load its hand");
        }

        // Reads another player's data by id. Unlike LoadHand, this method does not catch
        // exceptions thrown by OnHandLoaded.
        var request = new GetUserDataRequest()
        {
            PlayFabId = otherPlayerPlayFabId,
            Keys = new System.Collections.Generic.List<string>()
            {
                { "hand" }
            }
        };

        PlayFabClientAPI.GetUserData(request, resp =>{
            if (resp.Data.ContainsKey("hand"))
            {
                string json = resp.Data["hand"].Value;
                MonoBehaviour.print(json);

                PlayerData data = JsonUtility.FromJson<PlayerData>(json);

                if (OnHandLoaded != null)
                {
                    OnHandLoaded(data);
                }
            }
            else if (OnNoHandSaved != null)
            {
                OnNoHandSaved();
            }

        },
            err => {
                if (OnFailedToLoadHand != null)
                {
                    OnFailedToLoadHand(err.ErrorMessage);
                }

            }
        );
    }

	public void MatchMake(Action<string, int?, string,string> OnMatchFound , Action<string> OnFailedToFindMatch)
	{
		// StartNewIfNoneFound asks the matchmaker to start a server instance when no open game
		// exists.
		MatchmakeRequest mmr = new MatchmakeRequest()
		{
			BuildVersion = "0.143",
			GameMode = "test143",
			Region = Region.Japan,
			StartNewIfNoneFound = true
		};

		PlayFabClientAPI.Matchmake(mmr,
			(MatchmakeResult resp) => {
				// Only a Complete status carries the server details; every other status is treated
				// as failure.
				if (resp.Status != MatchmakeStatus.Complete)
				{
					if (OnFailedToFindMatch != null)
						OnFailedToFindMatch("Failed to find a match");
			}else
				{
					isPlayFabMatch = true;
					matchMakingTicket = resp.Ticket;
					matchMakingHost = resp.ServerHostname;
					// ServerPort is nullable, but a Complete result always carries the port.
					matchMakingPort = resp.ServerPort.Value;
					matchID = resp.LobbyID;
					if (OnMatchFound != null)
						OnMatchFound(resp.ServerHostname, resp.ServerPort, resp.Ticket, resp.LobbyID);
				}
		}, 
		(PlayFabError err) => {
			Debug.LogError(err);
			if (OnFailedToFindMatch != null)
			OnFailedToFindMatch(err.ErrorMessage);
		});
	}

    void Update()
    {
        // Shift+Q sends a quit request, which throws unless exactly one UNET client exists.
        if (Input.GetKeyDown(KeyCode.Q) && Input.GetKey(KeyCode.LeftShift))
        {
			SendQuitRequestToServer ();
            
        }
    }
	
	void OnGUI()
	{
		// The login GUI is drawn only in the scene at build index 0.
		if (SceneManager.GetActiveScene().buildIndex != 0)
			return;
		
		GUILayout.BeginArea(new Rect(10f, 10f, 200f, 200f));
		GUILayout.BeginVertical();
		
		// Reassigned on every GUI pass so the typed text persists in id.
		id = GUILayout.TextField(id);
		
		if(GUILayout.Button("Login"))
		{
			Login(id, (playfabID, sessionTicket) =>
			          {
				print("Logged in");
				// This success callback is where the player's id and ticket get stored, before the
				// scene changes to DeckSelection.
				playFabId = playfabID;
				AnalyticsManager.instance.SetUserID(playfabID);
				this.sessionTicket = sessionTicket;
				SceneManager.LoadScene( "DeckSelection");
				
			},
			          (err) => { Debug.LogError(err); });
		}
		
		if (matchMakingPort != 0 && !string.IsNullOrEmpty(matchMakingHost))
		{
			if(GUILayout.Button("Go to playfab match"))
			{
				SceneManager.LoadScene("MatchScene");
			}
		}
		
		if (GUILayout.Button("None playfab test game"))
		{
			// Marks the match as not arranged by PlayFab, then loads the same MatchScene.
			isPlayFabMatch = false;
			SceneManager.LoadScene("MatchScene");
		}
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	public void SetOtherPlayer(string playFabId)
    {
        this.otherPlayerPlayFabId = playFabId;
    }

	public void SendMatchMakingTicketToServer()
    {
        AssertCorrectClientCount();

        // Index 0 is the only client, as AssertCorrectClientCount has just verified.
        NetworkClient client = NetworkClient.allClients[0];
        PlayFabTicketRequest request = new PlayFabTicketRequest { playFabId = playFabId, ticket = this.matchMakingTicket };
        client.Send(NetworkMessages.PlayFabTicketRequest, request);
    }

    private static void AssertCorrectClientCount()
    {
        // Zero clients or several clients both throw, for example when sending before connecting.
        if (NetworkClient.allClients.Count != 1)
        {
            throw new InvalidOperationException("Expected number of network clients is 1 but the actual value at the time of calling this is " + NetworkClient.allClients.Count);
        }
    }

	public void SendQuitRequestToServer()
	{
		AssertCorrectClientCount();
		
		NetworkClient client = NetworkClient.allClients[0];
		
		client.Send(NetworkMessages.PlayFabQuitRequest, new NetworkSystem.EmptyMessage());
	}
}
