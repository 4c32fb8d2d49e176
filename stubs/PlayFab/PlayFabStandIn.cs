// Stand-in for the PlayFab SDK (a sign-in and game-server service): its settings and errors, and the
// store that PlayFabClientAPI and PlayFabServerAPI work on. Accounts, user data, lobbies and tickets
// are kept in memory, in this process, and every call answers at once. The title id is ignored.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
        public static string DeveloperSecretKey;
    }

    public class PlayFabError
    {
        public string ErrorMessage;

        public override string ToString() => ErrorMessage;
    }

    // Not part of PlayFab: the host registers its running game servers' lobbies here.
    public static class PlayFabStandIn
    {
        internal class Lobby
        {
            public string host;
            public int port;
            public readonly List<string> players = new List<string>();
        }

        internal class Ticket
        {
            public string playFabId;
            public string lobbyId;
            public bool redeemed;
        }

        class Refused : Exception
        {
            public Refused(string message) : base(message) { }
        }

        internal const int LobbySize = 2;
        internal static readonly Dictionary<string, string> accounts = new Dictionary<string, string>();
        internal static readonly Dictionary<string, Dictionary<string, string>> userData = new Dictionary<string, Dictionary<string, string>>();
        internal static readonly Dictionary<string, Lobby> lobbies = new Dictionary<string, Lobby>();
        internal static readonly Dictionary<string, Ticket> tickets = new Dictionary<string, Ticket>();
        internal static string loggedIn;

        // A server registered again starts with an empty lobby.
        public static void RegisterGameServer(string lobbyId, string hostName, int port)
        {
            lobbies[lobbyId] = new Lobby { host = hostName, port = port };
        }

        internal static void Require(bool condition, string errorMessage)
        {
            if (!condition)
                throw new Refused(errorMessage);
        }

        internal static string NewId() => Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();

        internal static string LoggedIn()
        {
            Require(loggedIn != null, "Must be logged in to call this method");
            return loggedIn;
        }

        internal static void Authorized()
        {
            Require(!string.IsNullOrEmpty(PlayFabSettings.DeveloperSecretKey), "A developer secret key is required");
        }

        internal static Lobby FindLobby(string lobbyId)
        {
            Require(lobbyId != null && lobbies.ContainsKey(lobbyId), "Unknown lobby " + lobbyId);
            return lobbies[lobbyId];
        }

        internal static Dictionary<string, T> Records<T>(string playFabId, List<string> keys, Func<string, T> record)
        {
            Require(playFabId != null && userData.ContainsKey(playFabId), "Unknown PlayFabId " + playFabId);
            return userData[playFabId].Where(p => keys == null || keys.Contains(p.Key)).ToDictionary(p => p.Key, p => record(p.Value));
        }

        // Calls back at once: with the work's result, or with the error it was refused with.
        internal static void Answer<T>(Func<T> work, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            T result;
            try
            {
                result = work();
            }
            catch (Refused e)
            {
                errorCallback?.Invoke(new PlayFabError { ErrorMessage = e.Message });
                return;
            }
            resultCallback?.Invoke(result);
        }
    }
}
