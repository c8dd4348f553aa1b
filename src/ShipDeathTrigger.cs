using System;
using UnityEngine;

/// <summary>
/// Tutorial trigger: completes when an enemy fighter of the player is destroyed.
/// </summary>
public class ShipDeathTrigger : MonoBehaviour
{
	private Action m_onComplete;

	public void Init(Action onComplete)
	{
		m_onComplete = onComplete;
		SpaceObject.StaticDisableSpaceObjectEvent += OnDisableSpaceObject;
	}

	void OnDestroy()
	{
		SpaceObject.StaticDisableSpaceObjectEvent -= OnDisableSpaceObject;
	}

	void OnDisableSpaceObject(SpaceObject spaceObject)
	{
		if (!(spaceObject is SpaceShipFighter) || spaceObject.objectGroup == PlayerInput.Instance.spaceShip.objectGroup)
			return;
		SpaceObject.StaticDisableSpaceObjectEvent -= OnDisableSpaceObject;
		m_onComplete();
	}
}
