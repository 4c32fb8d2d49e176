/*
 * Serializable stats of a unit type. damage stays null for units that deal none.
 */
using System;

[Serializable]
public class UnitData
{
	public int speedTier;
	public bool isntStoppedByOpponent;
	public int? damage;
	public UnitCategory category;
}
