using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial trigger: completes when a weapon of the player's ship finishes reloading.
/// </summary>
public class ReloadTrigger : MonoBehaviour
{
	private Action m_onComplete;
	private List<Weapon> m_weapons = new List<Weapon>();

	public void Init(Action onComplete)
	{
		m_onComplete = onComplete;
		foreach (Weapon weapon in PlayerInput.Instance.spaceShip.weapons)
		{
			if (weapon == null)
				continue;
			weapon.WeaponReloadCompleteEvent += OnReloadComplete;
			m_weapons.Add(weapon);
		}
	}

	void OnDestroy()
	{
		foreach (Weapon weapon in m_weapons)
		{
			if (weapon != null)
			{
				weapon.WeaponReloadCompleteEvent -= OnReloadComplete;
			}
		}
	}

	void OnReloadComplete(int moduleId)
	{
		if (m_onComplete == null)
			return;
		// Cleared first, so the step completes once.
		Action onComplete = m_onComplete;
		m_onComplete = null;
		onComplete();
	}
}
