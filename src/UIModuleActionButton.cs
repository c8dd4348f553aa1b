using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// List button for a ship, weapon or subsystem (Resources "ui/action-button" and
/// "ui/ship-action-button"). The extended callback also gets the button type.
/// </summary>
public class UIModuleActionButton : UIActionButton
{
	public enum ButtonType
	{
		weapon,
		subsystem,
		ship
	}

	public ButtonType type;

	public Image icon;

	public Text description;

	public GameObject lockIcon;

	private Action<ButtonType, Hashtable> m_extendedCallback;

	public void AddParams(string key, string value)
	{
		m_params[key] = value;
	}

	public void SetExtendedCallback(Action<ButtonType, Hashtable> callback)
	{
		m_extendedCallback = callback;
	}

	public void SetIcon(Sprite sprite)
	{
		icon.sprite = sprite;
	}

	public void SetDescription(string text)
	{
		description.text = text;
	}

	/// <summary>
	/// A locked button stays visible with its lock icon but cannot be pressed.
	/// </summary>
	public void LockButton(bool locked)
	{
		button.interactable = !locked;
		lockIcon.SetActive(locked);
	}

	public override void OnButtonPressed()
	{
		// A locked button ignores presses that do not come through the Button itself.
		if (!button.interactable)
			return;

		if (m_extendedCallback != null)
			m_extendedCallback(type, new Hashtable(m_params));

		base.OnButtonPressed();
	}
}
