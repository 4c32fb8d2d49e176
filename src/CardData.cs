/*
 * Serializable card of a player's hand: which card it is and the unit it deploys.
 */
using System;

[Serializable]
public class CardData
{
	public int cardID;
	public UnitType unitType;
}
