/*
 * Raises the ship's turning power at initialization.
 */
using UnityEngine;

public class ThrustersInjector : Subsystem
{
	public float boostFactor;

	public override void Init(SpaceShip inputOwner, int inputModuleId)
	{
		base.Init(inputOwner, inputModuleId);
		// One factor scales both the rate and its maximum on all three axes. boostFactor 2 clamps
		// to 1, which doubles them.
		float factor = 1f + Mathf.Clamp(boostFactor, 0.01f, 1f);
		inputOwner.spaceShipPhysicalBasedModel.pitch *= factor;
		inputOwner.spaceShipPhysicalBasedModel.yaw *= factor;
		inputOwner.spaceShipPhysicalBasedModel.roll *= factor;
		inputOwner.spaceShipPhysicalBasedModel.maxPitch *= factor;
		inputOwner.spaceShipPhysicalBasedModel.maxYaw *= factor;
		inputOwner.spaceShipPhysicalBasedModel.maxRoll *= factor;
	}
}
