/*
 * A tutorial direction trigger that counts activations against its list of targets. It reports
 * each intermediate step to a select callback and the final one to a complete callback.
 */
using System;
using UnityEngine;

public class TutorialPlayerDirection : PlayerDirectionTrigger
{
	public SpaceObject[] activationTargets;

	private Action<int> m_selectCallback;

	private Action m_completeCallback;

	private int m_numberOfActivations;

	public virtual void Init(Action<int> selectCallback, Action completeCallback)
	{
		// All targets are shown before the base trigger is initialized.
		foreach (SpaceObject spaceObject in activationTargets)
		{
			spaceObject.gameObject.SetActive(true);
		}
		base.Init(null);
		m_selectCallback = selectCallback;
		m_completeCallback = completeCallback;
	}

	public override void Activate()
	{
		base.Activate();
		m_numberOfActivations++;
		// With three targets, the first two activations call select with 1 and 2, and the third
		// calls complete. Each activation after that calls complete again.
		if (m_numberOfActivations < activationTargets.Length)
		{
			if (m_selectCallback != null)
			{
				m_selectCallback(m_numberOfActivations);
			}
		}
		else if (m_completeCallback != null)
		{
			m_completeCallback();
		}
	}
}
