using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Old shipyard: one button per ship on sale. Pressing one offers it for the current ship slot.
/// </summary>
public class UIShipyardWindow : UIWindowOld2
{
	public UIItemButton buttonTemplate;

	public RectTransform container;

	private List<UIItemButton> m_buttons = new List<UIItemButton>();

	public void Init(HttpShip[] ships, Action callback)
	{
		Debug.LogFormat("{0} {1} - {2}: init window, ships count - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, ships.Length);

		foreach (UIItemButton button in m_buttons)
		{
			Destroy(button.gameObject);
		}
		m_buttons = new List<UIItemButton>();

		foreach (HttpShip ship in ships)
		{
			UIItemButton button = Instantiate(buttonTemplate);
			button.transform.SetParent(container);
			button.transform.localScale = new Vector3(1f, 1f, 1f);
			button.gameObject.SetActive(true);
			button.name = ship.name;
			button.SetLabel(Utilities.ItemNameToLocalizedName(ship.name));
			button.SetIcon(UISpriteIconCollection.Instance.GetShopSprite(ship.name));
			button.SetCallback(ship, OnButtonPressed);

			m_buttons.Add(button);
		}

		if (callback != null)
			callback();
	}

	public void OnButtonPressed(object inputParams)
	{
		HttpShip ship = (HttpShip)inputParams;

		// The purchase goes into the current slot; HangarUIManager refuses a slot that holds a ship.
		HttpShipset shipSet = new HttpShipset();
		shipSet.shipId = ship._id;
		shipSet.name = ship.name;
		HangarUIManager.Instance.BuyShip(UserManager.Instance.userInfo.currentShipSetId, shipSet, Close);
	}
}
