/*
 * Keeps the owner fighter's target and sends it to the weapons. SetTarget and UnsetTarget follow
 * the fighter's target events. Each LateUpdate gives every weapon the target and the radar's
 * intercept point, or clears the aim when either is missing.
 */
using UnityEngine;

public class SightingSystem : Subsystem
{
	private Radar radar;

	public float accuracy;

	public SpaceObject target
	{
		get;
		private set;
	}

	public override void Init(SpaceShip inputOwner, int inputModuleId)
	{
		base.Init(inputOwner, inputModuleId);
		SpaceShipFighter fighter = (SpaceShipFighter)owner;
		fighter.SetTargetEvent += SetTarget;
		fighter.UnsetTargetEvent += UnsetTarget;
		// The radar is looked up only once, at Init.
		radar = fighter.GetRadar();
	}

	public void SetTarget(SpaceObject inputTarget)
	{
		target = inputTarget;
		SpaceShipFighter fighter = (SpaceShipFighter)owner;
		if (!(fighter == null) && fighter.weapons != null)
		{
			foreach (Weapon weapon in fighter.weapons)
			{
				if (!(weapon == null))
				{
					weapon.SetTarget((SpaceShip)target);
				}
			}
		}
	}

	public void UnsetTarget(SpaceObject inputTarget)
	{
		target = null;
	}

	public void LateUpdate()
	{
		SpaceShipFighter fighter = (SpaceShipFighter)owner;
		if (!(fighter == null) && fighter.weapons != null)
		{
			if (target != null && radar != null)
			{
				foreach (Weapon weapon in fighter.weapons)
				{
					if (!(weapon == null))
					{
						// The target is cast to SpaceShipFighter every frame, so a target of any
						// other type throws here.
						weapon.SetTarget((SpaceShipFighter)target);
						weapon.SetAttackPoint(radar.interceptPoint);
					}
				}
				return;
			}
			// When there is no target or radar, every weapon's attack point is set to zero and its
			// target is cleared each frame.
			foreach (Weapon weapon in fighter.weapons)
			{
				if (!(weapon == null))
				{
					weapon.SetAttackPoint(Vector3.zero);
					weapon.UnsetTarget();
				}
			}
		}
	}
}
