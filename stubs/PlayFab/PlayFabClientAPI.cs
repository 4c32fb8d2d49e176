// Stand-in for the PlayFab SDK's client API (PlayFab.PlayFabClientAPI and PlayFab.ClientModels),
// with only what src/ calls, over the in-memory store of PlayFabStandIn.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using static PlayFab.PlayFabStandIn;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        /// <summary>
        /// The request's TitleId is ignored here, whereas the SDK needs a title id. Callbacks also
        /// run before the call returns, while the SDK answers on a later frame once its web request
        /// completes.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(() =>
            {
                Require(!string.IsNullOrEmpty(request.CustomId), "CustomId must not be empty");
                if (!accounts.TryGetValue(request.CustomId, out string playFabId))
                {
                    Require(request.CreateAccount == true, "User not found");
                    accounts[request.CustomId] = playFabId = NewId();
                    userData[playFabId] = new Dictionary<string, string>();
                }
                loggedIn = playFabId;
                return new LoginResult { PlayFabId = playFabId, SessionTicket = playFabId + "-" + NewId() };
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(() =>
            {
                string playFabId = LoggedIn();
                foreach (KeyValuePair<string, string> pair in request.Data)
                    userData[playFabId][pair.Key] = pair.Value;
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);
        }

        // Reads the logged-in player, or the player the request names.
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(() =>
            {
                string self = LoggedIn();
                // Here another player's data comes back whole; the real client API returns only
                // the entries another player stored with public permission.
                return new GetUserDataResult { Data = Records(request.PlayFabId ?? self, request.Keys, v => new UserDataRecord { Value = v }) };
            }, resultCallback, errorCallback);
        }

        // Places the player into the first registered lobby with room, with a new ticket for it. With
        // none, a request to start a new game finds no free server for it.
        public static void Matchmake(MatchmakeRequest request, Action<MatchmakeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(() =>
            {
                string playFabId = LoggedIn();
                KeyValuePair<string, Lobby> lobby = lobbies.FirstOrDefault(l => l.Value.players.Count < LobbySize);
                if (lobby.Value == null)
                    return new MatchmakeResult { Status = request.StartNewIfNoneFound == true ? MatchmakeStatus.NoAvailableSlots : MatchmakeStatus.GameNotFound };

                lobby.Value.players.Add(playFabId);
                string ticket = NewId() + NewId();
                tickets[ticket] = new Ticket { playFabId = playFabId, lobbyId = lobby.Key };
                return new MatchmakeResult
                {
                    Status = MatchmakeStatus.Complete,
                    LobbyID = lobby.Key,
                    ServerHostname = lobby.Value.host,
                    ServerPort = lobby.Value.port,
                    Ticket = ticket
                };
            }, resultCallback, errorCallback);
        }
    }
}

namespace PlayFab.ClientModels
{
    public enum Region { Japan }

    public enum MatchmakeStatus { Complete, GameNotFound, NoAvailableSlots }

    public class LoginWithCustomIDRequest
    {
        public bool? CreateAccount;
        public string CustomId;
        public string TitleId;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public string SessionTicket;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
    }

    public class GetUserDataRequest
    {
        public List<string> Keys;
        public string PlayFabId;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class MatchmakeRequest
    {
        public string BuildVersion;
        public string GameMode;
        public Region Region;
        public bool? StartNewIfNoneFound;
    }

    public class MatchmakeResult
    {
        public string LobbyID;
        public string ServerHostname;
        public int? ServerPort;
        public MatchmakeStatus? Status;
        public string Ticket;
    }
}
