/*
 * Lowers the ship's mass by a clamped fraction when the subsystem is initialized.
 */
using UnityEngine;

public class HullOptimization : Subsystem
{
	public float massFactor;

	public override void Init(SpaceShip inputOwner, int inputModuleId)
	{
		base.Init(inputOwner, inputModuleId);
		// massFactor 0.2 leaves 80% of the mass. A negative factor clamps to 1 and leaves mass
		// unchanged, and the floor of 0.01 keeps mass above zero.
		inputOwner.mass *= Mathf.Clamp(1f - massFactor, 0.01f, 1f);
	}
}
