/*
 * Turns a weapon's preparation, shoot and reload events into Animator states and forwarded Action
 * callbacks. Outside a test scene, it hooks the weapon only when the weapon belongs to the local
 * player. Preparation and shooting arm a pending stop. Update plays the stop state and raises
 * finishAnimationEvent once the delay passes with no newer shot.
 */
using System;
using UnityEngine;

public class FXWeaponAnimationHandler : MonoBehaviour {
	public Action startAnimationEvent;
	public Action finishAnimationEvent;
	public Action shootAnimationEvent;
	public Action<float> rechargingAnimationEvent;

	public Weapon weapon;

	public Animator anim;

	public string animationStartStateName;
	public string animationShootStateName;
	public string animationStopStateName;
	public float stopAnimPlayDelay;

	private float startShootTime;
	private bool playStopAnim;

	public void Start() {
		if (!Utilities.IsTestScene()) if (weapon == null || weapon.owner == null || weapon.owner.networkBehaviour == null || !weapon.owner.networkBehaviour.isLocalPlayer) return;

		weapon.WeaponShootEvent += OnShoot;
		weapon.WeaponPreparationProcessEvent += OnPreparationProcess;
		weapon.WeaponReloadStartEvent += OnRecharging;
	}

	public void OnDestroy() {
		if (!Utilities.IsTestScene())	if (weapon == null || weapon.owner == null || weapon.owner.networkBehaviour == null || !weapon.owner.networkBehaviour.isLocalPlayer) return;

		weapon.WeaponShootEvent -= OnShoot;
		weapon.WeaponPreparationProcessEvent -= OnPreparationProcess;
		weapon.WeaponReloadStartEvent -= OnRecharging;
	}

	public void OnPreparationProcess(float preparationValue) {
		playStopAnim = true;
		// The delay is added here and again in Update's check, so a stop after preparation waits
		// twice stopAnimPlayDelay: with 0.2 at t=1, it fires after 1.4.
		startShootTime = Time.time + stopAnimPlayDelay;

		if (!string.IsNullOrEmpty(animationStartStateName) && anim.runtimeAnimatorController != null) {
			anim.Play(animationStartStateName);
		}

		if (startAnimationEvent != null) startAnimationEvent();
	}

	public void OnShoot(int inputModuleId) {
		playStopAnim = true;
		// Each shot restarts the timer, so continuous fire keeps postponing the stop; a single
		// shot at t=1 with a delay of 0.2 stops after 1.2.
		startShootTime = Time.time;

		if (!string.IsNullOrEmpty(animationShootStateName) && anim.runtimeAnimatorController != null) {
			anim.Play(animationShootStateName, 0, 0);
		}

		if (shootAnimationEvent != null) shootAnimationEvent();
	}

	public void OnRecharging(int inputModuleId) {
		if (rechargingAnimationEvent != null) rechargingAnimationEvent(weapon.rechargeTime);
	}

	public void Update() {
		if (playStopAnim) {
			if (startShootTime + stopAnimPlayDelay < Time.time) {
				if (finishAnimationEvent != null) finishAnimationEvent();

				if (!string.IsNullOrEmpty(animationStopStateName) && anim.runtimeAnimatorController != null) {
					anim.Play(animationStopStateName, 0, 0);
				}

				playStopAnim = false;
			}
		}
	}
}
