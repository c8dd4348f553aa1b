using System;
using UnityEngine;

/// <summary>
/// Tutorial trigger for aiming the ship: the targets are the active space objects under this
/// object. Each one the player's ship points at within activationAngle is switched off and
/// counts as one Activate.
/// </summary>
public class PlayerDirectionTrigger : MonoBehaviour
{
	public float activationAngle = 5f;

	private Action m_callback;
	private bool m_isInit;

	public virtual void Init(Action callback)
	{
		m_callback = callback;
		m_isInit = true;
	}

	public virtual void Activate()
	{
		if (m_callback != null)
		{
			m_callback();
		}
	}

	void Update()
	{
		if (!m_isInit || PlayerInput.Instance == null)
			return;

		Transform ship = PlayerInput.Instance.spaceShip.transform;
		foreach (SpaceObject target in GetComponentsInChildren<SpaceObject>())
		{
			if (Vector3.Angle(ship.forward, target.transform.position - ship.position) < activationAngle)
			{
				target.gameObject.SetActive(false);
				Activate();
				return;
			}
		}
	}
}
