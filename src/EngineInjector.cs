/*
 * Raises the ship's engine power by a clamped percentage at initialization.
 */
using UnityEngine;

public class EngineInjector : Subsystem
{
	public float boostFactor;

	public override void Init(SpaceShip inputOwner, int inputModuleId)
	{
		base.Init(inputOwner, inputModuleId);
		// The clamp keeps the gain between 1% and 100%; boostFactor 0.25 multiplies engiePower by
		// 1.25.
		inputOwner.spaceShipPhysicalBasedModel.engiePower *= 1f + Mathf.Clamp(boostFactor, 0.01f, 1f);
	}
}
