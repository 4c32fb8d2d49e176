/// <summary>
/// Custom UNET message type ids, placed above the ids UNET reserves.
/// </summary>
public class NetworkMessages
{
    public const short PlayerControllerReady = 48;
    public const short PlayFabTicketRequest = 49;
	public const short OtherPlayerPlayFabIDMessage = 50;
	public const short PlayFabQuitRequest = 51;
}
