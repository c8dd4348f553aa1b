using System;
using UnityEngine;

/// <summary>
/// Tutorial trigger: completes once the player's ship reaches targetThrottle.
/// </summary>
public class ThrottleTrigger : MonoBehaviour
{
	public float targetThrottle = 0.99f;

	private Action m_onComplete;

	public void Init(Action onComplete)
	{
		m_onComplete = onComplete;
	}

	void Update()
	{
		if (m_onComplete == null || PlayerInput.Instance == null || PlayerInput.Instance.spaceShip.GetThrottle() < targetThrottle)
			return;
		// Cleared first, so the step completes once.
		Action onComplete = m_onComplete;
		m_onComplete = null;
		onComplete();
	}
}
