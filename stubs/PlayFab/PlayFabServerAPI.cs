// Stand-in for the PlayFab SDK's server API (PlayFab.PlayFabServerAPI and PlayFab.ServerModels), with
// only what src/ calls, over the same store as the client API. Every call needs
// PlayFabSettings.DeveloperSecretKey set; the stand-in holds no keys, so any key passes.
using System;
using System.Collections.Generic;
using PlayFab.ServerModels;
using static PlayFab.PlayFabStandIn;

namespace PlayFab
{
    public static class PlayFabServerAPI
    {
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(() =>
            {
                Authorized();
                return new GetUserDataResult { Data = Records(request.PlayFabId, request.Keys, v => new UserDataRecord { Value = v }) };
            }, resultCallback, errorCallback);
        }

        public static void RefreshGameServerInstanceHeartbeat(RefreshGameServerInstanceHeartbeatRequest request, Action<RefreshGameServerInstanceHeartbeatResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(() =>
            {
                Authorized();
                // Only checks that the lobby is registered; the stub keeps no server lifetime that
                // a heartbeat would extend.
                FindLobby(request.LobbyId);
                return new RefreshGameServerInstanceHeartbeatResult();
            }, resultCallback, errorCallback);
        }

        // A ticket redeems once, and only for the lobby it was issued for.
        public static void RedeemMatchmakerTicket(RedeemMatchmakerTicketRequest request, Action<RedeemMatchmakerTicketResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(() =>
            {
                Authorized();
                Ticket ticket = null;
                Require(request.Ticket != null && tickets.TryGetValue(request.Ticket, out ticket)
                    && ticket.lobbyId == request.LobbyId && !ticket.redeemed, "Ticket is not valid for lobby " + request.LobbyId);
                ticket.redeemed = true;
                // Only the PlayFab id is filled in, while PlayFab's account info carries more
                // fields.
                return new RedeemMatchmakerTicketResult { UserInfo = new UserAccountInfo { PlayFabId = ticket.playFabId } };
            }, resultCallback, errorCallback);
        }

        public static void NotifyMatchmakerPlayerLeft(NotifyMatchmakerPlayerLeftRequest request, Action<NotifyMatchmakerPlayerLeftResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Answer(() =>
            {
                Authorized();
                Require(FindLobby(request.LobbyId).players.Remove(request.PlayFabId), "Player is not in lobby " + request.LobbyId);
                return new NotifyMatchmakerPlayerLeftResult();
            }, resultCallback, errorCallback);
        }
    }
}

namespace PlayFab.ServerModels
{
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

    public class RefreshGameServerInstanceHeartbeatRequest
    {
        public string LobbyId;
    }

    public class RefreshGameServerInstanceHeartbeatResult
    {
    }

    public class RedeemMatchmakerTicketRequest
    {
        public string LobbyId;
        public string Ticket;
    }

    public class RedeemMatchmakerTicketResult
    {
        public UserAccountInfo UserInfo;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
    }

    public class NotifyMatchmakerPlayerLeftRequest
    {
        public string LobbyId;
        public string PlayFabId;
    }

    public class NotifyMatchmakerPlayerLeftResult
    {
    }
}
