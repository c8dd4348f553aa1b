using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Old yes/no window. Init opens it with the question; the submit button runs the action, and
/// both buttons close it.
/// </summary>
public class UISubmitWindow : UIWindowOld2
{
	public Text message;

	private Action m_submit;

	public void Init(string inputMessage, Action submit)
	{
		message.text = inputMessage;
		m_submit = submit;
		Open();
	}

	public void OnSubmitButton()
	{
		Close();

		if (m_submit != null)
			m_submit();
	}

	public void OnCancelButton()
	{
		Close();
	}
}
