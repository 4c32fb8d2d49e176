/*
 * One unit on a lane: its data, ship and lane, its state, and the units it targets and sees. Each
 * frame it has the IMovementController on the same object move it.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitController : MonoBehaviour
{
	public UnitData unitData;
	public int shipID;
	public LaneController laneController;
	public UnitStatus status;
	public bool canMove = true;
	public bool isSlowed;
	public bool isVisible;
	public bool isCloaked;
	public bool hasRangeAttack;
	public bool canAttack;
	public bool canBackstab;
	public float attackRangeWidth;
	public float bodyColliderWidth;
	public UnitController targetObj;
	public List<UnitController> targetList = new List<UnitController>();
	public List<UnitController> visibleToMeList = new List<UnitController>();

	void Update()
	{
		gameObject.GetComponent<IMovementController>().UpdateMovement();
	}
}
