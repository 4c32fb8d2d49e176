/*
 * Serializable hand of a player as it is stored under the PlayFab user-data key "hand": the cards,
 * the player's PlayFab id and the custom id typed at login.
 */
using System;

[Serializable]
public class PlayerData
{
	public CardData[] cards;
	public string playFabId;
	public string customId;
}
