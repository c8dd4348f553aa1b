/*
 * Adds the module's shield value to the ship's shield capacity at initialization, with no clamp,
 * so a negative value lowers it.
 */
using UnityEngine;

public class ShieldExtender : Subsystem
{
	public float shield;

	public override void Init(SpaceShip inputOwner, int inputModuleId)
	{
		base.Init(inputOwner, inputModuleId);
		inputOwner.shieldCapacity += shield;
	}
}
