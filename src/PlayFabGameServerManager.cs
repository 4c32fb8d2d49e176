/*
 * Runs PlayFab server-side calls for the match server: loading a player's saved hand, refreshing
 * the lobby heartbeat, and redeeming or releasing matchmaking tickets for the lobby given by
 * PlayfabServerSettings.GameId. AddPlayer and RemovePlayer return a Result at once and finish it
 * from a coroutine. That coroutine waits 2^tryCount seconds, calls PlayFab, then polls flags set
 * by the callbacks every 0.1 seconds. A failed call below MAX_TRY_COUNT hands the same Result to a
 * new attempt, so callers yield on Result.Wait() and read success, errorMessage or value once it
 * completes.
 */
using PlayFab;
using PlayFab.ServerModels;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

public class PlayFabGameServerManager : MonoBehaviour
{
    /// <summary>
    /// Attempts run with tryCount 0 through 5. That allows up to six calls, with delays of 1, 2, 4,
    /// 8, 16 and 32 seconds, about 63 seconds of waiting before the final failure.
    /// </summary>
    public const int MAX_TRY_COUNT = 5;
    /// <summary>
    /// Set by the first Awake; any duplicate instance is destroyed.
    /// </summary>
    public static PlayFabGameServerManager Instance;


    [HideInInspector]
    void Awake()
    {

        if (Instance != null)
        {
            Debug.LogError("Only one instance of PlayFabGameServermanager must exist");
            Destroy(gameObject);
            return;
        }

        Instance = this;

        PlayFabSettings.TitleId = "YOUR_PLAYFAB_TITLE_ID";
    }

    #region PlayerData
    public void LoadPlayerFromPlayfab(string playFabId , Action<PlayerData> OnHandLoaded , Action<string> OnFailedToLoadHand)
    {
      
        // Uses the server API, which can read any player's data by id. A missing "hand" key only
        // logs an error and calls neither callback.
        var request = new GetUserDataRequest()
        {
            PlayFabId = playFabId,
            Keys = new System.Collections.Generic.List<string>()
            {
                { "hand" }
            }
        };

        PlayFabServerAPI.GetUserData(request, resp => {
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
            else
            {
                Debug.LogError("Always should be some player data before server accesses it");
            }
        },
        (err) =>
        {
            // Error occured loading player data from server
            Debug.LogError(err);

            if (OnFailedToLoadHand != null)
            {
                OnFailedToLoadHand(err.ErrorMessage);
            }
        });
    }
    #endregion // PlayerData

	public void SendHeartBeat()
	{
		// Server sent heartbeat. We are the only server and can only be a single game so only send the single id.
		var request = new RefreshGameServerInstanceHeartbeatRequest()
		{
			LobbyId = PlayfabServerSettings.Instance.GameId.ToString()
		};
		
		PlayFabServerAPI.RefreshGameServerInstanceHeartbeat(request, resp =>
		{
			Debug.Log("HeartBeat sent successfully");
		}, err =>
		{
			Debug.LogError("#" + err.ErrorMessage);
		});
	}

    #region MatchMakingMethods
    /// <summary>
    /// The Result is created only on the first call; retries pass it back in, so the caller's
    /// single handle completes from whichever attempt finishes.
    /// </summary>
    public Result RemovePlayer(string playFabId, int tryCount = 0, Result result = null)
    {
        if (result == null)
        {
            result = new Result(this);
        }

        StartCoroutine(RemovePlayerCoroutine(playFabId, tryCount, result));

        return result;
    }

    public Result<string> AddPlayer(string ticket ,int tryCount = 0 , Result<string> result = null)
    {
        if (result == null)
        {
            result = new Result<string>(this);
        }

        StartCoroutine(AddPlayerCoroutine(ticket , tryCount , result));

        return result;
    }
    #endregion 
    #region Coroutines
    IEnumerator RemovePlayerCoroutine(string playfabId, int tryCount , Result result)
    {

        // Backoff runs before every attempt, including the first: tryCount 0 waits 1 second, and
        // tryCount 3 waits 8 seconds.
        yield return new WaitForSeconds(Mathf.Pow(2, tryCount));

        bool finishedExecution = false;
        bool hasError = false;
        bool isComplete = false;
        string errorMsg = String.Empty;

        var request = new NotifyMatchmakerPlayerLeftRequest() { PlayFabId = playfabId, LobbyId = PlayfabServerSettings.Instance.GameId.ToString() }; // Server is the only thing that can delete this player, so send the transaction
        // The callbacks only set local flags, which this coroutine captures by closure and checks
        // in the loop below.
        PlayFabServerAPI.NotifyMatchmakerPlayerLeft(request, (response) => { Debug.Log("Remove player " + playfabId); finishedExecution = true; isComplete = true; },

            (err)=>
            {
                Debug.LogError("Remove player failure " + playfabId + " " + err);

                if (tryCount >= MAX_TRY_COUNT)
                {
                    finishedExecution = true;
                    hasError = true;
                    errorMsg = "Could not reach playfab servers";
                }
                else
                {
                    // On a retry, this coroutine ends without completing the result, which is left
                    // to the new attempt that shares it.
                    finishedExecution = true;
                    tryCount++;
                    RemovePlayer(playfabId, tryCount , result);
                }

            });

        while (!finishedExecution)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // isComplete and hasError are never both set, so at most one of Succeed or Fail runs, and
        // neither after a retry.
        if (isComplete)
        {
            result.Succeed();
        }

        if (hasError)
        {
            result.Fail(errorMsg);
        }
    }

    IEnumerator AddPlayerCoroutine(string ticket, int tryCount, Result<string> result)
    {
        yield return new WaitForSeconds(Mathf.Pow(2, tryCount));

        bool finishedExecution = false;
        bool hasError = false;
        bool isComplete = false;
        string errorMsg = String.Empty;
        string playfabId = String.Empty;

        // Redeeming the ticket yields the joining player's PlayFab id, which becomes the Result
        // value.
        var request = new RedeemMatchmakerTicketRequest() { Ticket = ticket , LobbyId = PlayfabServerSettings.Instance.GameId.ToString() };
        PlayFabServerAPI.RedeemMatchmakerTicket(request, (response) => {

            Debug.Log("Added player " + response.UserInfo.PlayFabId);
            playfabId = response.UserInfo.PlayFabId;
            finishedExecution = true;
            isComplete = true;

        }, (err) =>
        {
            Debug.LogError("Add player failure " + err);

            if (tryCount >= MAX_TRY_COUNT)
            {
                
                finishedExecution = true;
                hasError = true;
                errorMsg = "Could not reach playfab servers";
            }
            else
            {
                finishedExecution = true;
                tryCount++;
                AddPlayer(ticket , tryCount, result);
            }

        });

        while (!finishedExecution)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (isComplete)
        {
            result.Succeed(playfabId);
        }

        if (hasError)
        {
            result.Fail(errorMsg);
        }
    }
    #endregion // Coroutines
}

/// <summary>
/// Handle for an operation finished elsewhere. Succeed or Fail marks it complete, and Wait returns
/// a Coroutine that a caller can yield on until then.
/// </summary>
public class Result
{
    bool isComplete = false;
    /// <summary>
    /// The waiting coroutine runs on this owner, so the owner must stay active while anyone waits.
    /// </summary>
    MonoBehaviour owner;

    public Result(MonoBehaviour owner)
    {
        this.owner = owner;
    }

    public bool success { get; private set; }
    public string errorMessage { get; private set; }

    public void Succeed()
    {
        success = true;
        isComplete = true;
    }

    public Coroutine Wait()
    {
        return owner.StartCoroutine(WaitUntilDone());
    }

    IEnumerator WaitUntilDone()
    {
        // Checks once per frame; a Result that is never completed keeps this coroutine running.
        while (!isComplete)
        {
            yield return null;
        }
    }

    public void Fail(string error)
    {
        success = false;
        errorMessage = error;
        isComplete = true;
    }
}

/// <summary>
/// Same as Result, plus a value that can be read only after Succeed.
/// </summary>
public class Result<T>
{
    bool isComplete = false;

    MonoBehaviour owner;

    public Result(MonoBehaviour owner)
    {
        this.owner = owner;
    }

    public bool success { get; private set; }
    public string errorMessage { get; private set; }

    T _value;
    public T value
    {
        get
        {
            // Reading before completion or after Fail throws, so check success after waiting.
            if (!isComplete || !success)
            {
                throw new InvalidOperationException("Trying to get value of Incomplete or failed result");
            } 

            return _value;
        }
    }

    public void Succeed(T val)
    {
        success = true;
        isComplete = true;
        _value = val;
    }

    public Coroutine Wait()
    {
        return owner.StartCoroutine(WaitUntilDone());
    }

    IEnumerator WaitUntilDone()
    {
        while (!isComplete)
        {
            yield return null;
        }
    }

    public void Fail(string error)
    {
        success = false;
        errorMessage = error;
        isComplete = true;
    }
}
