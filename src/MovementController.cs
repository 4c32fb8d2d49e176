/*
 * Moves one unit along its lane each time UpdateMovement is called, scaling each step by frame
 * time and by the unit's speed tier. An attacking unit turns round to face a target that has
 * fallen behind it and closes in; melee units stop at staggered distances, and ranged units stop
 * once the target is within their range. A unit that is not attacking walks forward unless
 * something in stoppedByList still blocks it, or it creeps at half speed while hiding. The
 * 180-degree turn is tracked in isFacingBase so it is applied and undone only once per change, and
 * shouldBeStoppedBy decides which listed units still count as blockers.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovementController : MonoBehaviour, IMovementController
{
	/// <summary>
	/// Cached from the same GameObject in Awake. Every check in UpdateMovement reads the unit's
	/// state through it, so the object must carry a UnitController.
	/// </summary>
	private UnitController parentUnitController;
	private List<UnitController> stoppedByList; // list of units stopping this one (tree, etc)

	/// <summary>
	/// True while the transform is rotated 180 degrees. Because Translate moves in local space, the
	/// same positive step then walks the unit the opposite way in world x.
	/// </summary>
	public bool isFacingBase { get; protected set; }

    
    private void Awake()
    {
        parentUnitController = gameObject.GetComponent<UnitController>();

        isFacingBase = false;

		stoppedByList = new List<UnitController>();
    }


    public void UpdateMovement()
    {
		// Speed tier 0 is treated as immobile, so none of the branches below run for it, including
		// the status update to Moving.
		if (parentUnitController.unitData.speedTier != 0 && parentUnitController.canMove) {

			float speed;
			// Slowed units move at half the tier speed; for example, a tier speed of 2 becomes 1
			// unit per second.
			if (parentUnitController.isSlowed)
				speed = 0.5f * GameConstants.UNIT_SPEEDS [parentUnitController.unitData.speedTier];
			else
				speed = GameConstants.UNIT_SPEEDS [parentUnitController.unitData.speedTier];
				
			if (parentUnitController.status == UnitStatus.Attacking && parentUnitController.targetObj != null ) {
			
				// Signed x gap from this unit to its target. Ship 0 advances toward positive x and
				// ship 1 toward negative x, so the sign tells whether the target is ahead of the
				// unit or behind it.
				float direction = (parentUnitController.targetObj.transform.position.x - transform.position.x);
				
				// it's in our attack range
				if ((parentUnitController.targetObj.isVisible 
					&& (((parentUnitController.shipID == 0 && direction < (-0.4f * parentUnitController.targetObj.bodyColliderWidth))
					   || (parentUnitController.shipID == 1 && direction > (0.4f * parentUnitController.targetObj.bodyColliderWidth))))
					)) {
					
					// Reached when the visible target lies behind the unit by more than 0.4 of the
					// target's body width (lower x for ship 0, higher x for ship 1). The unit
					// turns round once, and isFacingBase records the turn.
					if (!isFacingBase) {
						transform.Rotate(new Vector3(0f, 180f, 0f));
						isFacingBase = true;
					}
					
                    
                    // walks forward, for melee until it's in range. for range... always
                    if (!parentUnitController.hasRangeAttack)
                    {
                        // Melee units keep walking toward a target behind them, with no stopping
                        // distance in this branch.
                        transform.Translate(Time.deltaTime * speed, 0.0f, 0.0f);

                    }
                    else if (parentUnitController.hasRangeAttack && parentUnitController.laneController.id == parentUnitController.targetObj.laneController.id)
                    { // and you're in the same lane
                        // Ranged units walk back only while the target's near edge is more than
                        // 45% of their range width away. For ship 0 with body width 1 and range 4,
                        // direction -3 gives -2.5 < -1.8, so the unit moves; direction -2 gives
                        // -1.5, so it stands. A target in another lane never triggers this walk.
                        if ((parentUnitController.shipID == 0 && ((direction + 0.5f * parentUnitController.targetObj.bodyColliderWidth) < (-0.45f * parentUnitController.attackRangeWidth)))
                            || (parentUnitController.shipID == 1 && ((direction - 0.5f * parentUnitController.targetObj.bodyColliderWidth) > (0.45f * parentUnitController.attackRangeWidth))))

						{
                            // if target outside of your range, go towards it
                            transform.Translate(Time.deltaTime * speed, 0.0f, 0.0f);
                        }
                    }
				} 
				// not in range
				else {
					// walks forward@spd for melees
					// we scoot up to attack them!
					if (!parentUnitController.hasRangeAttack) {
						// each attacker stops a little further out, based on its spot in the target's list
						int index = parentUnitController.targetObj.targetList.IndexOf(parentUnitController);
						// Attackers stop at staggered distances: the threshold is 0.9w, minus
						// 1.25w/count for each index step. With width 2 and four attackers, index
						// 0 stops at 1.8 and index 2 at 0.55. An attacker missing from the
						// target's list gets index -1 and stops farther out, at 2.425.
						int targetCount = parentUnitController.targetObj.targetList.Count;

						if ((parentUnitController.shipID == 0 && direction > (parentUnitController.targetObj.bodyColliderWidth * 0.9f - parentUnitController.targetObj.bodyColliderWidth * 1.25f / targetCount * index))
							|| (parentUnitController.shipID == 1 && direction < (parentUnitController.targetObj.bodyColliderWidth * -0.9f + parentUnitController.targetObj.bodyColliderWidth * 1.25f / targetCount * index))) {

							// Turns back to face forward before stepping, so the positive local
							// step heads toward the target ahead.
							if (isFacingBase) {
								transform.Rotate(new Vector3(0f, 180f, 0f));
								isFacingBase = false;
							}

							transform.Translate(Time.deltaTime * speed, 0.0f, 0.0f);
						}
					} else if (parentUnitController.hasRangeAttack && parentUnitController.targetObj.isVisible) { // unit >> unit go close to apporpriate distance for ranged attack itself regardless of lane.
						// Ranged units approach a visible target ahead of them, in any lane, until
						// its near edge sits within 45% of their range width. If the target is not
						// visible, they stand still.
						if ((parentUnitController.shipID == 0 && direction - (0.5f * parentUnitController.targetObj.bodyColliderWidth) > (0.45f * parentUnitController.attackRangeWidth))
						|| (parentUnitController.shipID == 1 && direction + (0.5f * parentUnitController.targetObj.bodyColliderWidth) < (-0.45f * parentUnitController.attackRangeWidth)))
						{
							// if target outside of your range, go towards it
							if (isFacingBase) {
								transform.Rotate(new Vector3(0f, 180f, 0f));
								isFacingBase = false;
							}
							
							transform.Translate(Time.deltaTime * speed, 0.0f, 0.0f);
						}
					}

				}
				
			// else not attacking
			} else {
				// A unit backstabbing a target holds position and also skips the facing reset and
				// the stop-list cleanup below.
				if (parentUnitController.status == UnitStatus.Backstabbing && parentUnitController.targetObj != null) {
					// hold position while backstabbing
				} else {
					
					// set isFacingBase to false if can't see the attack target any more
					if (isFacingBase) {
						// Undoes any turn so that forward steps use the unit's normal direction
						// again.
						transform.Rotate(new Vector3(0f, 180f, 0f));
						isFacingBase = false;
					}
					
                    // walks forward@spd if nothing's blocking us. is also "not attacking" but does check we're actually moving...
					// check for null objs, which can happen, just because these are lists flying around
					for (int i = stoppedByList.Count-1; i >= 0; i--) {
						// The loop walks backwards so RemoveAt does not shift entries that have
						// not been visited yet. Unity's == null also catches destroyed units still
						// held in the list.
						if (stoppedByList [i] == null || stoppedByList [i].gameObject == null) {
							stoppedByList.RemoveAt (i);
							continue;
						}
						// stopping against... enemies, and buildings, and trees..
						if (!shouldBeStoppedBy(stoppedByList[i])) {
							// Entries that no longer qualify as blockers are dropped for good, so
							// such a unit won't block again unless it is added back to the list.
							stoppedByList.RemoveAt (i);
						}
					}
					
					// A hiding unit never takes the normal walk, never becomes Moving here and
					// ignores stoppedByList. It creeps at half speed only when it can both attack
					// and backstab and no Guard visible to it shares its lane.
					if ( parentUnitController.status == UnitStatus.Hiding) {
						if ( parentUnitController.canAttack && parentUnitController.canBackstab) {
                            bool hasGuardAttack = false;

                            // a guard on our lane keeps us from sneaking forward
                            for (int i = 0; i < parentUnitController.visibleToMeList.Count; i++)
                            {
                                if (parentUnitController.visibleToMeList[i].laneController.id == parentUnitController.laneController.id
                                    && parentUnitController.visibleToMeList[i].unitData.category == UnitCategory.Guard)
                                {
                                    hasGuardAttack = true;
                                    break;
                                }

                            }

                            if (!hasGuardAttack) {
                                transform.Translate(Time.deltaTime * 0.5f * speed, 0.0f, 0.0f);
                            }

						}
						

					} else {
						// Any remaining blocker freezes the unit without changing its status; an
						// empty list sets the status to Moving before the step.
						if (stoppedByList.Count == 0 && parentUnitController.status != UnitStatus.Hiding ) {
							parentUnitController.status = UnitStatus.Moving;
							transform.Translate(Time.deltaTime * speed, 0.0f, 0.0f);
						}


					}
				}
			}
		}
    }
	
	/// <summary>
	/// A unit blocks this one only if every clause holds. It must be a friendly, or an enemy when
	/// this unit's data lacks isntStoppedByOpponent. This unit must be neither cloaked nor turned
	/// round. The other unit must be ahead in the direction of travel. It must be Moving, or be
	/// Attacking or Backstabbing while this unit has null damage. It must not be Underground. A
	/// null argument fails Unity's bool check and returns false.
	/// </summary>
	bool shouldBeStoppedBy( UnitController _targetUnitController) {

		if (_targetUnitController &&
			(_targetUnitController.shipID == parentUnitController.shipID  // friendlies always block
			 || (_targetUnitController.shipID != parentUnitController.shipID // but only SOME enemy units block
			    	&& !parentUnitController.unitData.isntStoppedByOpponent)) // who I am bothers
			&& (!parentUnitController.isCloaked && !isFacingBase) 
			&& ((parentUnitController.shipID == 0  && _targetUnitController.transform.position.x > transform.position.x) 
			    || (parentUnitController.shipID == 1  && _targetUnitController.transform.position.x < transform.position.x))
			&& (_targetUnitController.status == UnitStatus.Moving
				|| (parentUnitController.unitData.damage == null 
					&& (_targetUnitController.status == UnitStatus.Attacking || _targetUnitController.status == UnitStatus.Backstabbing)))
			&& _targetUnitController.unitData.category != UnitCategory.Underground
			)

            return true;

        return false;
    }

	void OnTriggerEnter2D(Collider2D other) {
		// Hiding or killed units ignore new contacts.
		if (parentUnitController.status == UnitStatus.Hiding || parentUnitController.status == UnitStatus.Killed)
			return;
		
		UnitController otherUnitController = other.gameObject.GetComponent <UnitController>();
		if (shouldBeStoppedBy(otherUnitController) && !stoppedByList.Contains(otherUnitController))
			stoppedByList.Add(otherUnitController);
	}

	void OnTriggerExit2D(Collider2D other) {
		
		UnitController otherUnitController = other.gameObject.GetComponent <UnitController>();
		// A unit leaving the trigger stops blocking at once, even if shouldBeStoppedBy would still
		// accept it.
		if (stoppedByList.Contains(otherUnitController)) {
			stoppedByList.Remove(otherUnitController);
		}
	}
}
