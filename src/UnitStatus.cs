/// <summary>
/// State a unit is in, kept in UnitController's status field.
/// </summary>
public enum UnitStatus
{
	Attacking,
	Backstabbing,
	Hiding,
	Moving,
	Killed
}
