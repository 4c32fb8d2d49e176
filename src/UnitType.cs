/*
 * The kind of unit a card deploys.
 */
public enum UnitType
{
}
