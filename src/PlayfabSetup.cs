/*
 * Reads the dedicated server's launch settings from key=value command-line arguments into a lazily
 * created shared object, then applies the title id and developer secret key to PlayFabSettings.
 * The object is built on the first read of Instance, so parsing and the PlayFabSettings changes
 * happen at that moment, not at startup. DeployData is a plain serializable field record declared
 * alongside it.
 */
using System;
using UnityEngine;
using PlayFab;

public class PlayfabServerSettings
{
    static PlayfabServerSettings instance;

    // Multiplayer
    public string ServerHostDomain = "localhost";
    /// <summary>
    /// Default used when no valid server_host_port is passed.
    /// </summary>
    public int ServerHostPort = 7777;
    public string TitleId;

    // Server settings passed when starting game server via PlayFab Matchmaking
    public ulong GameId;
    public string GameBuildVersion;
    public string GameMode;
    public string ServerHostRegion;
    public string PlayFabApiEndpoint;
    public string TitleSecretKey;
    public string CustomData;
    public bool IsCustomLogFile =false;
    public string LogFilePath;
    public string OutputFilesDirectory;
    public string BatchMode;
	public bool isPlayFabRun = false;

    /// <summary>
    /// Every construction parses the command line again; Instance creates the object only on first
    /// use.
    /// </summary>
    public PlayfabServerSettings()
    {
        ProcessCommandLineArgs();
    }

    public static PlayfabServerSettings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayfabServerSettings();
            }

            return instance;
        }
    }

    // Process commandline arguments passed to exe by PlayFab Match Making
    void ProcessCommandLineArgs()
    {
        string[] args = Environment.GetCommandLineArgs();
        foreach (string arg in args)
        {
            // Entries without '=' are skipped. Only the text between the first and second '='
            // becomes the value, so "custom_data=a=b" stores just "a".
            string[] kvp = arg.Split('=');

            if (kvp.Length < 2)
            {
                continue;
            }

            // Every hyphen is stripped and the key is lowercased, so "-Game_Id=12" matches game_id
            // with value "12".
            string k = kvp[0].Contains("-") ? kvp[0].Replace("-", string.Empty).Trim() : kvp[0].Trim();
            string v = kvp[1].Trim();

            switch (k.ToLower())
            {
                case "game_id":
                    UInt64 gameId;
                    UInt64.TryParse(v, out gameId);
				// Any game_id argument marks a PlayFab run, even when the number fails to parse
				// and GameId becomes 0.
				isPlayFabRun = true;
                    GameId = gameId;
                    break;

                case "game_build_version":
                    GameBuildVersion = v;
                    break;

                case "game_mode":
                    GameMode = v;
                    break;

                case "server_host_domain":
                    ServerHostDomain = v;
                    break;

                case "server_host_port":
                    int serverPort = 0;
                    int.TryParse(v, out serverPort);
                    // Zero, negative or unparseable ports fall back to 7777, as with
                    // "server_host_port=abc".
                    serverPort = serverPort > 0 ? serverPort : 7777;
                    ServerHostPort = serverPort;
                    break;

                case "server_host_region":
                    ServerHostRegion = v;
                    break;

                case "playfab_api_endpoint":
                    PlayFabApiEndpoint = v;
                    break;

                case "title_secret_key":
                    TitleSecretKey = v;
                    break;

                case "custom_data":
                    CustomData = v;
                    break;

                case "log_file_path":
                    LogFilePath = v;
                    break;

                case "output_files_directory_path":
                    OutputFilesDirectory = v;
                    break;

                case "title_id":
                    TitleId = v;
                    break;
		
            }
        }

        // Only non-empty values overwrite PlayFabSettings. If Instance is first read after
        // PlayFabGameServerManager.Awake, this title id replaces the one set there.
        if (!String.IsNullOrEmpty(TitleSecretKey))
        {
            PlayFabSettings.DeveloperSecretKey = TitleSecretKey;
        }

        if (!String.IsNullOrEmpty(TitleId))
        {
            PlayFabSettings.TitleId = TitleId;
        }
    }
}


/// <summary>
/// Serializable, so Unity's serializers such as JsonUtility include its public fields.
/// </summary>
[Serializable]
public class DeployData
{
    public int shipID;
    public int playerID;
    public float origMatchTime; 
    public int cardID;
    public UnitType unitType;
    public int laneID;
    public int[] newCardSortOrder;
    public Vector2 pos2D;
}
