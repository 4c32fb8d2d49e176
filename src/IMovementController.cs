/*
 * Moves a unit along its lane; the unit's UnitController calls UpdateMovement once a frame.
 */
public interface IMovementController
{
	void UpdateMovement();
}
