/*
 * Checks how units move along their lanes, frame by frame through the host loop: speed by tier and
 * slowing, blocking by units ahead, closing in on targets, and creeping while hiding. Each test
 * places units with Unit or Standing, sets their fields, steps with Walked and compares x
 * positions.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MovementTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts with an empty scene and 0.1
	/// s frames.
	/// </summary>
	public MovementTests()
	{
		UnityHost.SetScenes("MatchScene");
		UnityHost.deltaTime = 0.1f;
	}

	// A unit as the example places it: ship 1 spawns facing -x.
	static UnitController Unit(int shipID, float x, int speedTier = 1)
	{
		GameObject body = new GameObject("unit");
		UnitController unit = body.AddComponent<UnitController>();
		body.AddComponent<MovementController>();
		body.AddComponent<Collider2D>();
		unit.unitData = new UnitData { speedTier = speedTier };
		unit.shipID = shipID;
		unit.laneController = new GameObject("lane").AddComponent<LaneController>();
		unit.bodyColliderWidth = 1f;
		unit.transform.position = new Vector3(x, 0f, 0f);
		// Turning 180 degrees about y makes ship 1 walk towards lower x.
		if (shipID == 1)
			unit.transform.Rotate(new Vector3(0f, 180f, 0f));
		return unit;
	}

	// A unit that counts as Moving but holds its place.
	static UnitController Standing(int shipID, float x)
	{
		UnitController unit = Unit(shipID, x);
		// The unit keeps status Moving and is visible, but canMove false keeps its x fixed.
		unit.canMove = false;
		unit.status = UnitStatus.Moving;
		unit.isVisible = true;
		return unit;
	}

	/// <summary>
	/// Steps the whole scene, so every unit moves, and reports only this unit's change in x.
	/// </summary>
	static float Walked(UnitController unit, int frames)
	{
		float start = unit.transform.position.x;
		for (int i = 0; i < frames; i++)
			UnityHost.Step();
		return unit.transform.position.x - start;
	}

	static void Touch(UnitController unit, UnitController other, string message = "OnTriggerEnter2D")
	{
		// The other unit's Collider2D is the argument, as the engine passes it to trigger
		// messages.
		UnityHost.Deliver(unit.gameObject, message, other.gameObject.GetComponent<Collider2D>());
	}

	[Fact]
	public void UnitsWalkTheirLanesAtTheirTierSpeed()
	{
		UnitController forward = Unit(0, 0f, 2), back = Unit(1, 50f, 2), slowed = Unit(0, 100f, 2);
		UnitController immobile = Unit(0, 150f, 0), held = Unit(0, 200f);
		slowed.isSlowed = true;
		held.canMove = false;
		// Ten frames of 0.1 s: tier 2 covers 2 forward, ship 1 the same towards lower x, a slowed
		// unit half of it; tier 0 and canMove false hold still.
		Walked(forward, 10);
		Assert.Equal(2f, forward.transform.position.x, 3);
		Assert.Equal(48f, back.transform.position.x, 3);
		Assert.Equal(101f, slowed.transform.position.x, 3);
		Assert.Equal(150f, immobile.transform.position.x);
		Assert.Equal(200f, held.transform.position.x);
		Assert.Equal(UnitStatus.Moving, forward.status);
	}

	[Fact]
	public void UnitsAheadBlockUntilTheyLeaveOrAreDestroyed()
	{
		UnitController unit = Unit(0, 0f);
		UnitController friend = Standing(0, 0.5f), enemy = Standing(1, 0.6f), behind = Standing(0, -0.5f);
		UnitController underground = Standing(0, 0.7f), passedEnemy = Standing(1, 0.8f);
		underground.unitData.category = UnitCategory.Underground;
		// Units behind and underground units do not block; a friend ahead blocks until it exits,
		// an enemy until it is destroyed, and an enemy not at all once isntStoppedByOpponent is
		// set.
		Touch(unit, behind);
		Touch(unit, underground);
		Assert.NotEqual(0f, Walked(unit, 1));
		Touch(unit, friend);
		Assert.Equal(0f, Walked(unit, 1));
		Touch(unit, friend, "OnTriggerExit2D");
		Assert.NotEqual(0f, Walked(unit, 1));
		Touch(unit, enemy);
		Assert.Equal(0f, Walked(unit, 1));
		Object.Destroy(enemy.gameObject);
		Assert.NotEqual(0f, Walked(unit, 1));
		unit.unitData.isntStoppedByOpponent = true;
		Touch(unit, passedEnemy);
		Assert.NotEqual(0f, Walked(unit, 1));
	}

	[Fact]
	public void AttackersCloseInStaggeredOrInRangeAndTurnForTargetsBehind()
	{
		UnitController target = Standing(1, 3f);
		UnitController first = Unit(0, 0f), second = Unit(0, 0f), ranged = Unit(0, 0f);
		target.targetList.AddRange(new[] { first, second });
		ranged.hasRangeAttack = true;
		ranged.attackRangeWidth = 4f;
		foreach (UnitController attacker in new[] { first, second, ranged })
		{
			attacker.status = UnitStatus.Attacking;
			attacker.targetObj = target;
		}
		// After 4 s against a target at x = 3, the first attacker stops about 0.85 short, the
		// second about 0.225 short, and the ranged one with range width 4 about 2.25 short.
		Walked(first, 40);
		Assert.InRange(first.transform.position.x, 2.09f, 2.21f);
		Assert.InRange(second.transform.position.x, 2.715f, 2.835f);
		Assert.InRange(ranged.transform.position.x, 0.69f, 0.81f);

		// With the target moved behind the first attacker, it walks back more than 0.45 in five
		// frames and turns to face its base; once the target is ahead again, it turns back.
		target.transform.position = new Vector3(1f, 0f, 0f);
		Assert.True(Walked(first, 5) < -0.45f);
		Assert.True(first.gameObject.GetComponent<MovementController>().isFacingBase);
		target.transform.position = new Vector3(5f, 0f, 0f);
		Assert.True(Walked(first, 1) > 0f);
		Assert.False(first.gameObject.GetComponent<MovementController>().isFacingBase);
	}

	[Fact]
	public void HidingUnitsCreepOnlyUnseenByGuardsAndBackstabbersHold()
	{
		UnitController creeper = Unit(0, 0f), unarmed = Unit(0, 10f), watched = Unit(0, 20f), stabber = Unit(0, 30f);
		UnitController guard = Standing(1, 40f);
		guard.unitData.category = UnitCategory.Guard;
		foreach (UnitController hider in new[] { creeper, unarmed, watched })
		{
			hider.status = UnitStatus.Hiding;
			hider.canAttack = hider.canBackstab = true;
		}
		unarmed.canBackstab = false;
		watched.visibleToMeList.Add(guard);
		stabber.status = UnitStatus.Backstabbing;
		stabber.targetObj = guard;
		// The creeper moves 0.5 in 1 s; a hider that cannot backstab, one seen by a guard, and a
		// backstabber all hold still.
		Walked(creeper, 10);
		Assert.Equal(0.5f, creeper.transform.position.x, 3);
		Assert.Equal(10f, unarmed.transform.position.x);
		Assert.Equal(20f, watched.transform.position.x);
		Assert.Equal(30f, stabber.transform.position.x);
	}
}
