/*
 * Carries a matchmaking ticket and a PlayFab id to the server; Deserialize must read the strings
 * in the same order Serialize writes them.
 */
using UnityEngine.Networking;

public class PlayFabTicketRequest : MessageBase 
{
    public string ticket;
    public string playFabId;
    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(ticket);
        writer.Write(playFabId);
    }

    public override void Deserialize(NetworkReader reader)
    {
        ticket = reader.ReadString();
        playFabId = reader.ReadString();
    }
}
