/*
 * Tuning values shared by the match scripts.
 */
public class GameConstants
{
	// Walking speed in world units per second, by speed tier; tier 0 is immobile.
	public static readonly float[] UNIT_SPEEDS = { 0f, 1f, 2f, 3f };
}
