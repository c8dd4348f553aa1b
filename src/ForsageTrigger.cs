using System;
using UnityEngine;

/// <summary>
/// Tutorial trigger: completes once the player's ship burns its afterburner.
/// </summary>
public class ForsageTrigger : MonoBehaviour
{
	private Action m_onComplete;

	public void Init(Action onComplete)
	{
		m_onComplete = onComplete;
	}

	void Update()
	{
		if (m_onComplete == null || PlayerInput.Instance == null || !PlayerInput.Instance.spaceShip.GetForsage())
			return;
		// Cleared first, so the step completes once.
		Action onComplete = m_onComplete;
		m_onComplete = null;
		onComplete();
	}
}
