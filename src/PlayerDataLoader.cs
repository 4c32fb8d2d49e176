/*
 * Builds the JSON a hand is stored as, which JsonUtility.FromJson<PlayerData> reads back.
 */
using UnityEngine;

public class PlayerDataLoader
{
	public static string CreatePlayerDataForPlayfabStorage(CardData[] cards, string playFabId, string customId)
	{
		return JsonUtility.ToJson(new PlayerData { cards = cards, playFabId = playFabId, customId = customId });
	}
}
