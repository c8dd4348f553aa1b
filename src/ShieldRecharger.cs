/*
 * Speeds up shield recovery by a clamped factor when the subsystem is initialized.
 */
using UnityEngine;

public class ShieldRecharger : Subsystem
{
	public float boostFactor;

	public override void Init(SpaceShip inputOwner, int inputModuleId)
	{
		base.Init(inputOwner, inputModuleId);
		// boostFactor 0.5 multiplies shieldRecoveryValue by 1.5, and any value above 1 doubles it.
		inputOwner.shieldRecoveryValue *= 1f + Mathf.Clamp(boostFactor, 0.01f, 1f);
	}
}
