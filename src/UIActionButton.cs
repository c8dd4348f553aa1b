using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button of the older screens. A press hands its callback a Hashtable that holds the string given
/// to SetParams under the key "params".
/// </summary>
public class UIActionButton : UIElement
{
	public Button button;

	public Text label;

	public Animator animator;

	protected Hashtable m_params = new Hashtable();

	private Action<Hashtable> m_callback;

	public void SetCallback(Action<Hashtable> callback)
	{
		m_callback = callback;
	}

	public void SetParams(string inputParams)
	{
		m_params["params"] = inputParams;
	}

	public void SetText(string text)
	{
		label.text = text;
	}

	/// <summary>
	/// The attention animation of the button plays only while this is on.
	/// </summary>
	public void SetPlayAnimation(bool play)
	{
		animator.enabled = play;
	}

	/// <summary>
	/// With no callback set the press is ignored. The callback gets a copy of the parameters, so
	/// it may change them freely.
	/// </summary>
	public virtual void OnButtonPressed()
	{
		if (m_callback != null)
			m_callback(new Hashtable(m_params));
	}
}
