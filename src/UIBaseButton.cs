using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button on a ship or module label of the outfitting screen. A module button answers with its
/// slot id and module, a ship button with no arguments.
/// </summary>
public class UIBaseButton : MonoBehaviour
{
	public Text label;

	public Image icon;

	private int m_id;

	private HttpModule m_module;

	private Action<int, HttpModule> m_moduleCallback;

	private Action m_callback;

	public void Init(HttpModule module, int id)
	{
		m_module = module;
		m_id = id;
		Show(module.name);
	}

	public void Init(HttpShip ship)
	{
		Show(ship.name);
	}

	public void SetCallback(Action<int, HttpModule> callback)
	{
		m_moduleCallback = callback;
	}

	public void SetCallback(Action callback)
	{
		m_callback = callback;
	}

	public void OnButtonPressed()
	{
		if (m_moduleCallback != null)
			m_moduleCallback(m_id, m_module);

		if (m_callback != null)
			m_callback();
	}

	private void Show(string itemName)
	{
		// Named after the item, so a press can be addressed by the item's name.
		name = itemName;
		label.text = Utilities.ItemNameToLocalizedName(itemName);
		icon.sprite = UISpriteIconCollection.Instance.GetShopSprite(itemName);
	}
}
