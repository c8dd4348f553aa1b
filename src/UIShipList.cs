using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Old hangar list of the player's ship slots. Pressing a slot opens its outfitting window.
/// </summary>
public class UIShipList : MonoBehaviour
{
	public UIItemButton buttonTemplate;

	public RectTransform container;

	private List<UIItemButton> m_buttons = new List<UIItemButton>();

	public void Init(HttpShipset[] sets, Action callback)
	{
		foreach (UIItemButton button in m_buttons)
		{
			Destroy(button.gameObject);
		}
		m_buttons = new List<UIItemButton>();

		foreach (HttpShipset set in sets)
		{
			HttpShip ship = BackendManager.GetShip(set.shipId);

			UIItemButton button = Instantiate(buttonTemplate);
			button.transform.SetParent(container);
			button.transform.localScale = new Vector3(1f, 1f, 1f);
			button.gameObject.SetActive(true);
			button.name = set._id;
			button.SetLabel(Utilities.ItemNameToLocalizedName(ship.name));
			button.SetIcon(UISpriteIconCollection.Instance.GetShopSprite(ship.name));
			button.Select(set.active);
			button.SetCallback(set, OnButtonPressed);

			m_buttons.Add(button);
		}

		if (callback != null)
			callback();
	}

	public void OnButtonPressed(object inputParams)
	{
		// An empty slot opens nothing; HangarUIManager checks that.
		HangarUIManager.Instance.OpenOutfittingWindow((HttpShipset)inputParams, true);
	}
}
