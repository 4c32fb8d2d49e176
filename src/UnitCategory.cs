/// <summary>
/// Kind of unit, kept in UnitData.category: Guard or Underground.
/// </summary>
public enum UnitCategory
{
	Guard,
	Underground
}
