/*
 * Shows the laser meshes while the weapon's preparation animation plays, but only on the local
 * player's ship. Awake subscribes Init to the local-player start event. Init then hooks the
 * animation start and finish events to turn the meshes on and off, and OnDestroy removes these
 * subscriptions again.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaserRangefinder : MonoBehaviour
{
	[SerializeField]
	private FXWeaponAnimationHandler eventCaster;

	[SerializeField]
	private List<Transform> laserMeshes;

	public void Awake()
	{
		SpaceShipNetworkBehaviour.StartLocalPlayerEvent += Init;
	}

	public void Init()
	{
		// Ships owned by other players return here and never get the animation hooks, so their
		// lasers stay hidden.
		if (eventCaster.weapon.owner == null || eventCaster.weapon.owner != SpaceShipNetworkBehaviour.Local.owner)
			return;
		eventCaster.startAnimationEvent += StartPreparing;
		eventCaster.finishAnimationEvent += StopPreparing;
	}

	public void OnDestroy()
	{
		SpaceShipNetworkBehaviour.StartLocalPlayerEvent -= Init;
		// The unsubscribe repeats Init's ownership test by comparing owner hash codes, and it also
		// skips the step when no local player exists.
		if (!(eventCaster.weapon.owner == null) && !(SpaceShipNetworkBehaviour.Local == null) && eventCaster.weapon.owner.GetHashCode() == SpaceShipNetworkBehaviour.Local.owner.GetHashCode())
		{
			eventCaster.startAnimationEvent -= StartPreparing;
			eventCaster.finishAnimationEvent -= StopPreparing;
		}
	}

	public virtual void StartPreparing()
	{
		StateMeshes(state: true);
	}

	public virtual void StopPreparing()
	{
		StateMeshes(state: false);
	}

	/// <summary>
	/// Every listed mesh gets the same active state.
	/// </summary>
	private void StateMeshes(bool state)
	{
		foreach (Transform laserMesh in laserMeshes)
		{
			Utilities.SetActiveFast(laserMesh.gameObject, state);
		}
	}
}
