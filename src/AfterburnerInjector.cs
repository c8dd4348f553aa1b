/*
 * Raises the ship's afterburner power when the subsystem is initialized.
 */
using UnityEngine;

public class AfterburnerInjector : Subsystem
{
	public float boostFactor;

	public override void Init(SpaceShip inputOwner, int inputModuleId)
	{
		base.Init(inputOwner, inputModuleId);
		// Only the part of forsagePower above 1 is scaled; for example, 2 with boostFactor 0.5
		// becomes (2 − 1) × 1.5 + 1 = 2.5.
		inputOwner.spaceShipPhysicalBasedModel.forsagePower = (inputOwner.spaceShipPhysicalBasedModel.forsagePower - 1f) * (1f + Mathf.Clamp(boostFactor, 0.01f, 1f)) + 1f;
	}
}
