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
		SpaceShipFighter fighter = (SpaceShipFighter)(object)owner;
		// Target changes come from the fighter's events, which the radar's lock and loss feed.
		fighter.SetTargetEvent += SetTarget;
		fighter.UnsetTargetEvent += UnsetTarget;
		radar = fighter.GetRadar();
	}

	public void SetTarget(SpaceObject inputTarget)
	{
		target = inputTarget;
		SpaceShipFighter fighter = (SpaceShipFighter)(object)owner;
		if (!((Object)fighter == (Object)null) && fighter.weapons != null)
		{
			var weapons = fighter.weapons;
			foreach (Weapon weapon in weapons)
			{
				if (!((Object)weapon == (Object)null))
				{
					weapon.SetTarget((SpaceShip)(object)target);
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
		SpaceShipFighter fighter = (SpaceShipFighter)(object)owner;
		if (!((Object)fighter == (Object)null) && fighter.weapons != null)
		{
			// While a target and radar exist, every weapon is re-targeted and given the radar's
			// lead point each frame.
			if ((Object)target != (Object)null && (Object)radar != (Object)null)
			{
				var weapons = fighter.weapons;
				foreach (Weapon weapon in weapons)
				{
					if (!((Object)weapon == (Object)null))
					{
						weapon.SetTarget((SpaceShipFighter)(object)target);
						weapon.SetAttackPoint(radar.interceptPoint);
					}
				}
				return;
			}
			var weapons2 = fighter.weapons;
			foreach (Weapon weapon in weapons2)
			{
				if (!((Object)weapon == (Object)null))
				{
					// Without a target, weapons get a zero attack point and are untargeted.
					weapon.SetAttackPoint(Vector3.zero);
					weapon.UnsetTarget();
				}
			}
		}
	}
}
