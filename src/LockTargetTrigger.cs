using System;
using UnityEngine;

/// <summary>
/// Tutorial trigger: completes once the player's radar has locked a target.
/// </summary>
public class LockTargetTrigger : MonoBehaviour
{
	private Action m_onComplete;

	public void Init(Action onComplete)
	{
		m_onComplete = onComplete;
	}

	void Update()
	{
		if (m_onComplete == null || PlayerInput.Instance == null || PlayerInput.Instance.spaceShip.currentTarget == null)
			return;
		// Cleared first, so the step completes once.
		Action onComplete = m_onComplete;
		m_onComplete = null;
		onComplete();
	}
}
