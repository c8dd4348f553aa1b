using UnityEngine;

public class ThrustersInjector : Subsystem
{
	public float boostFactor;

	public override void Init(SpaceShip inputOwner, int inputModuleId)
	{
		base.Init(inputOwner, inputModuleId);
		// One factor, 1.01 to 2, scales both turn rates and their caps so limits keep pace.
		float num = 1f + Mathf.Clamp(boostFactor, 0.01f, 1f);
		inputOwner.spaceShipPhysicalBasedModel.pitch *= num;
		inputOwner.spaceShipPhysicalBasedModel.yaw *= num;
		inputOwner.spaceShipPhysicalBasedModel.roll *= num;
		inputOwner.spaceShipPhysicalBasedModel.maxPitch *= num;
		inputOwner.spaceShipPhysicalBasedModel.maxYaw *= num;
		inputOwner.spaceShipPhysicalBasedModel.maxRoll *= num;
	}
}
