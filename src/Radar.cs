/*
 * Picks an enemy fighter near the centre of view, locks onto it over time, and keeps or drops the
 * lock as it moves. After Init, each LateUpdate runs CheckTargets and then
 * CalculateInterceptPoint. CheckTargets starts the LockingProcess coroutine on the best candidate.
 * When that coroutine finishes, processedTarget moves to currentTarget, and any failed visibility
 * check goes through OnTargetLost, which clears both targets and stops the coroutine. The events
 * report each stage, and in Init the lock and loss events are wired to the owner fighter's
 * SetTarget and UnsetTarget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Radar : Subsystem
{
	public Action<SpaceShip> TargetLockedEvent;

	public Action<SpaceShip> TargetLockingStartEvent;

	/// <summary>
	/// Receives lockingProgress, a fraction from 0 up to just under 1, once per locking frame.
	/// </summary>
	public Action<float> TargetLockingEvent;

	public Action<SpaceShip> TargetLostEvent;

	/// <summary>
	/// Limit on the absolute x and y of the normalized direction to the target in the raycast
	/// point's frame. This forms a square cone, not a circular one.
	/// </summary>
	public float lockingField;

	public float lockingRange;

	/// <summary>
	/// Used as the lock duration in seconds by LockingProcess.
	/// </summary>
	public float lockingSpeed;

	/// <summary>
	/// Origin and reference frame for every visibility test. It is the ship root, or the game
	/// camera for the local player.
	/// </summary>
	private Transform m_raycastPoint;

	public SpaceShip currentTarget
	{
		get;
		private set;
	}

	/// <summary>
	/// Ship being locked at the moment; currentTarget is the ship already locked. A new lock starts
	/// only while both are null, and OnTargetLocked clears this one.
	/// </summary>
	public SpaceShip processedTarget
	{
		get;
		private set;
	}

	public Vector3 interceptPoint
	{
		get;
		private set;
	}

	/// <summary>
	/// For example, with lockingSpeed 2, one second into the lock this is 0.5.
	/// </summary>
	public float lockingProgress
	{
		get;
		private set;
	}

	public override void Init(SpaceShip inputOwner, int inputModuleId)
	{
		base.Init(inputOwner, inputModuleId);
		m_raycastPoint = base.transform.root;
		// The owner must be a SpaceShipFighter, or this cast throws.
		TargetLockedEvent += ((SpaceShipFighter)owner).SetTarget;
		TargetLostEvent += ((SpaceShipFighter)owner).UnsetTarget;
	}

	public void OnDestroy()
	{
		if (!(owner == null))
		{
			TargetLockedEvent -= ((SpaceShipFighter)owner).SetTarget;
			TargetLostEvent -= ((SpaceShipFighter)owner).UnsetTarget;
		}
	}

	public void CheckTargets()
	{
		// The local player's tests run from the camera when one exists, and fall back to the ship
		// root otherwise.
		if (owner != null && owner.networkBehaviour.isLocalPlayer)
		{
			if (HUDMarkersController.Instance != null && HUDMarkersController.Instance.gameCamera != null)
			{
				m_raycastPoint = HUDMarkersController.Instance.gameCamera.transform;
			}
			else
			{
				m_raycastPoint = base.transform.root;
			}
		}
		// A new candidate is searched for only when nothing is being locked or held.
		if (processedTarget == null && currentTarget == null)
		{
			SpaceShip bestCandidate = null;
			float bestScore = 0f;
			foreach (DictionaryEntry entry in SpaceObject.spaceObjects)
			{
				// Only fighters are candidates; other space objects (training targets) are skipped.
				if (!entry.Value.GetType().Equals(typeof(SpaceShipFighter)))
				{
					continue;
				}
				SpaceShip candidate = (SpaceShip)entry.Value;
				// Disabled ships and ships in the owner's own objectGroup are skipped.
				if (!candidate.enabled || candidate.objectGroup == owner.objectGroup)
				{
					continue;
				}
				Vector3 localPosition = m_raycastPoint.InverseTransformPoint(candidate.transform.position);
				RaycastHit hitInfo;
				// The raycast's return value is ignored. A miss within lockingRange leaves
				// hitInfo.transform null, which the next check rejects.
				Physics.Raycast(m_raycastPoint.position, candidate.transform.position - m_raycastPoint.position, out hitInfo, lockingRange, -1025);
				// The first hit along the line must be on layer 9 or 10; anything else in the way
				// blocks the candidate.
				if (hitInfo.transform == null || (hitInfo.transform.gameObject.layer != 9 && hitInfo.transform.gameObject.layer != 10))
				{
					continue;
				}
				// The candidate must be in front (positive local z) and closer than lockingRange.
				if (localPosition.z > 0f && !(localPosition.magnitude >= lockingRange))
				{
					Vector3 normalized = localPosition.normalized;
					if (CheckRect(lockingField, normalized.x, normalized.y))
					{
						// The score is |x| + |y|, and lower means nearer the centre; on a tie the
						// earlier candidate stays. For example, (0.1, 0.05) scores 0.15 and beats
						// (0.02, 0.2), which scores 0.22.
						if (bestCandidate == null)
						{
							bestCandidate = candidate;
							bestScore = Mathf.Abs(normalized.x) + Mathf.Abs(normalized.y);
						}
						else
						{
							float score = Mathf.Abs(normalized.x) + Mathf.Abs(normalized.y);
							if (score < bestScore)
							{
								bestCandidate = candidate;
								bestScore = score;
							}
						}
					}
				}
			}
			if (bestCandidate != null)
			{
				OnTargetLockingProcessStart(bestCandidate);
				bestCandidate = null;
			}
		}
		if (currentTarget == null)
		{
			return;
		}
		// A locked target that becomes disabled is dropped at once.
		if (!currentTarget.enabled)
		{
			OnTargetLost(currentTarget);
			return;
		}
		RaycastHit targetHit;
		// Line of sight to a locked target uses a fixed 50000 range and accepts only layer 9 as
		// the first hit.
		Physics.Raycast(m_raycastPoint.position, currentTarget.transform.position - m_raycastPoint.position, out targetHit, 50000f, -1025);
		if (targetHit.transform == null || targetHit.transform.gameObject.layer != 9)
		{
			OnTargetLost(currentTarget);
			return;
		}
		Vector3 targetLocalPosition = m_raycastPoint.InverseTransformPoint(currentTarget.transform.position);
		// Leaving the cone, going beyond lockingRange, or moving behind the origin all drop the
		// lock.
		if (targetLocalPosition.z > 0f)
		{
			if (targetLocalPosition.magnitude < lockingRange)
			{
				Vector3 targetDirection = targetLocalPosition.normalized;
				if (!CheckRect(lockingField, targetDirection.x, targetDirection.y))
				{
					OnTargetLost(currentTarget);
				}
			}
			else
			{
				OnTargetLost(currentTarget);
			}
		}
		else
		{
			OnTargetLost(currentTarget);
		}
	}

	/// <summary>
	/// Runs one loop pass per frame until lockingSpeed seconds have passed. Each pass repeats the
	/// cone and range checks but casts no ray. A failed check calls OnTargetLost, whose
	/// StopAllCoroutines keeps this loop from resuming, so OnTargetLocked is never reached.
	/// </summary>
	private IEnumerator LockingProcess(float time, SpaceShip inputTarget)
	{
		float startTime = Time.time;
		while (Time.time < startTime + lockingSpeed)
		{
			lockingProgress = (Time.time - startTime) / lockingSpeed;
			if (TargetLockingEvent != null)
			{
				TargetLockingEvent(lockingProgress);
			}
			// A destroyed target or raycast point ends the coroutine quietly, without raising the
			// lock or loss events.
			if (inputTarget == null || m_raycastPoint == null)
			{
				yield break;
			}
			Vector3 localPosition = m_raycastPoint.InverseTransformPoint(inputTarget.transform.position);
			if (localPosition.z > 0f)
			{
				if (localPosition.magnitude < lockingRange)
				{
					Vector3 direction = localPosition.normalized;
					if (!CheckRect(lockingField, direction.x, direction.y))
					{
						OnTargetLost(inputTarget);
					}
				}
				else
				{
					OnTargetLost(inputTarget);
				}
			}
			else
			{
				OnTargetLost(inputTarget);
			}
			yield return null;
		}
		OnTargetLocked(inputTarget);
	}

	/// <summary>
	/// Drops the locked target, or the target being locked when nothing is locked yet.
	/// </summary>
	public void ResetTarget()
	{
		if (currentTarget == null)
		{
			OnTargetLost(processedTarget);
		}
		else
		{
			OnTargetLost(currentTarget);
		}
	}

	private void OnTargetLockingProcessStart(SpaceShip inputTarget)
	{
		Debug.LogFormat("{0} {1} - {2}: start locking process, name {3}, InstanceID {4}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputTarget.name, inputTarget.GetInstanceID().ToString());
		processedTarget = inputTarget;
		// Disabling the target during or after the lock routes to OnTargetLost; that handler
		// removes this subscription.
		processedTarget.DisableSpaceObjectEvent += OnTargetLost;
		StartCoroutine(LockingProcess(lockingSpeed, processedTarget));
		if (TargetLockingStartEvent != null)
		{
			TargetLockingStartEvent(inputTarget);
		}
	}

	/// <summary>
	/// Adapts the SpaceObject-typed disable event to the SpaceShip overload.
	/// </summary>
	private void OnTargetLost(SpaceObject inputTarget)
	{
		OnTargetLost((SpaceShip)inputTarget);
	}

	private void OnTargetLost(SpaceShip inputTarget)
	{
		// This path runs when the radar is destroyed or the target is null. Any exception from the
		// unlock command is swallowed, so TargetLostEvent still fires.
		if (this == null || inputTarget == null)
		{
			if (owner != null && owner.networkBehaviour != null)
			{
				try
				{
					owner.networkBehaviour.CallCmdLocking(inputLocking: false, inputTarget.GetComponent<NetworkIdentity>().netId);
				}
				catch
				{
				}
				if (TargetLostEvent != null)
				{
					TargetLostEvent(inputTarget);
				}
				return;
			}
		}
		if (!(this == null))
		{
			Debug.LogFormat("{0} {1} - {2}: target lost, name {3}, InstanceID {4}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputTarget.name, inputTarget.GetInstanceID().ToString());
			// Stopping coroutines here also cancels a lock still in progress on any target.
			StopAllCoroutines();
			inputTarget.DisableSpaceObjectEvent -= OnTargetLost;
			processedTarget = null;
			currentTarget = null;
			// The lock and unlock commands are sent only when ApplicationManager reports isServer.
			if (ApplicationManager.Instance.isServer)
			{
				owner.networkBehaviour.CallCmdLocking(inputLocking: false, inputTarget.GetComponent<NetworkIdentity>().netId);
			}
			if (TargetLostEvent != null)
			{
				TargetLostEvent(inputTarget);
			}
		}
	}

	private void OnTargetLocked(SpaceShip inputTarget)
	{
		Debug.LogFormat("{0} {1} - {2}: target locked, name {3}, InstanceID {4}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputTarget.name, inputTarget.GetInstanceID().ToString());
		currentTarget = inputTarget;
		processedTarget = null;
		if (ApplicationManager.Instance.isServer)
		{
			owner.networkBehaviour.CallCmdLocking(inputLocking: true, inputTarget.GetComponent<NetworkIdentity>().netId);
		}
		if (TargetLockedEvent != null)
		{
			TargetLockedEvent(currentTarget);
		}
	}

	/// <summary>
	/// Both bounds are strict; with clampValue 0.3, (0.29, 0.29) passes and (0.3, 0) fails.
	/// </summary>
	private bool CheckRect(float clampValue, float xValue, float yValue)
	{
		if (Mathf.Abs(xValue) < clampValue && Mathf.Abs(yValue) < clampValue)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// If any weapon allows prediction, only those weapons are used; otherwise every non-null
	/// weapon is. Each one overwrites interceptPoint, so the last qualifying weapon in the list
	/// decides it. The target's own velocity is used, not one relative to the shooter. With no
	/// target, the previous point is kept.
	/// </summary>
	public void CalculateInterceptPoint()
	{
		SpaceShipFighter fighter = (SpaceShipFighter)owner;
		if (!(currentTarget == null))
		{
			int calculatedCount = 0;
			bool hasPredictiveWeapon = false;
			foreach (Weapon weapon in fighter.weapons)
			{
				if (!(weapon == null) && !weapon.DontCalculatePredictive)
				{
					hasPredictiveWeapon = true;
					break;
				}
			}
			foreach (Weapon weapon in fighter.weapons)
			{
				if (!(weapon == null) && (!weapon.DontCalculatePredictive || !hasPredictiveWeapon))
				{
					Vector3 targetRelativePosition = currentTarget.transform.position - weapon.projectileStartPoint.position;
					float interceptTime = FirstOrderInterceptTime(weapon.charge.chargeSpeed, targetRelativePosition, currentTarget.velocity);
					interceptPoint = currentTarget.transform.position + interceptTime * currentTarget.velocity;
					calculatedCount++;
				}
			}
			// No usable weapon at all falls back to the target's current position.
			if (calculatedCount == 0 && !hasPredictiveWeapon)
			{
				interceptPoint = currentTarget.transform.position;
			}
		}
	}

	public void LateUpdate()
	{
		if (isInit)
		{
			CheckTargets();
			CalculateInterceptPoint();
		}
	}

	public static Vector3 FirstOrderIntercept(Vector3 shooterPosition, Vector3 shooterVelocity, float shotSpeed, Vector3 targetPosition, Vector3 targetVelocity)
	{
		Vector3 targetRelativePosition = targetPosition - shooterPosition;
		Vector3 targetRelativeVelocity = targetVelocity - shooterVelocity;
		float interceptTime = FirstOrderInterceptTime(shotSpeed, targetRelativePosition, targetRelativeVelocity);
		// Solves with velocity relative to the shooter, then projects the target along that
		// relative velocity.
		return targetPosition + interceptTime * targetRelativeVelocity;
	}

	/// <summary>
	/// Finds the time t at which a shot at shotSpeed meets the target, by solving (V·V − s²)t² +
	/// 2(V·P)t + P·P = 0. It returns the smallest positive root, or 0 when none exists. For
	/// example, P = (100, 0, 0), V = (0, 10, 0) and s = 20 give a = −300, b = 0 and c = 10000, so
	/// the roots are ±5.77 and the result is 5.77. At that time the target is 115.5 away, which
	/// equals 20 × 5.77.
	/// </summary>
	public static float FirstOrderInterceptTime(float shotSpeed, Vector3 targetRelativePosition, Vector3 targetRelativeVelocity)
	{
		float velocitySquared = targetRelativeVelocity.sqrMagnitude;
		// A target that is almost stationary is aimed at directly.
		if (velocitySquared < 0.001f)
		{
			return 0f;
		}
		float a = velocitySquared - shotSpeed * shotSpeed;
		// When target speed nearly equals shot speed, the equation becomes linear; a negative
		// answer is clamped to 0.
		if (Mathf.Abs(a) < 0.001f)
		{
			float time = (0f - targetRelativePosition.sqrMagnitude) / (2f * Vector3.Dot(targetRelativeVelocity, targetRelativePosition));
			return Mathf.Max(time, 0f);
		}
		float b = 2f * Vector3.Dot(targetRelativeVelocity, targetRelativePosition);
		float sqrMagnitude = targetRelativePosition.sqrMagnitude;
		float discriminant = b * b - 4f * a * sqrMagnitude;
		if (discriminant > 0f)
		{
			float time1 = (0f - b + Mathf.Sqrt(discriminant)) / (2f * a);
			float time2 = (0f - b - Mathf.Sqrt(discriminant)) / (2f * a);
			if (time1 > 0f)
			{
				if (time2 > 0f)
				{
					return Mathf.Min(time1, time2);
				}
				return time1;
			}
			return Mathf.Max(time2, 0f);
		}
		// A negative discriminant means the shot can never catch the target.
		if (discriminant < 0f)
		{
			return 0f;
		}
		return Mathf.Max(0f - b / (2f * a), 0f);
	}
}
