using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Outfitting list of ship sets, ships or modules. Pressing an item previews it through
/// UIOutfitting; BuySelected then takes the pressed item. Item buttons are named "item-" plus the
/// item's name (ship sets by their place), so a press can be addressed by name.
/// </summary>
public class UIItemsList : UIObject
{
	public UIOutfitting outfitting;

	public UIItemButton itemTemplate;

	public RectTransform container;

	private List<UIItemButton> m_buttons = new List<UIItemButton>();

	private List<object> m_items = new List<object>();

	private object m_selected;

	public void LoadShipsets(HttpShipset[] sets)
	{
		LoadShipsets(sets, null);
	}

	public void LoadShipsets(HttpShipset[] sets, Action callback)
	{
		Clear();

		for (int i = 0; i < sets.Length; i++)
		{
			HttpShip ship = BackendManager.GetShip(sets[i].shipId);
			UIItemButton button = AddButton("shipset-" + i, ship.name, sets[i], OnShipsetPressed);
			button.SetAsyncIcon(ship.name);
			button.Select(sets[i].active);
		}

		Show(1f, 0.2f, callback);
	}

	public void LoadShips(HttpShip[] ships)
	{
		LoadShips(ships, null);
	}

	public void LoadShips(HttpShip[] ships, Action callback)
	{
		Clear();

		string currentShipId = UserManager.Instance.GetCurrentShipSet().shipId;

		foreach (HttpShip ship in ships)
		{
			// The empty slot is no ship to buy.
			if (ship.name == "empty-ship")
				continue;

			UIItemButton button = AddButton(ship.name, ship.name, ship, OnShipPressed);
			button.SetAsyncIcon(ship.name);
			SetPrice(button, ship.price, ship.currencyId, ship.rankId);
			button.Select(ship._id == currentShipId);
		}

		Show(1f, 0.2f, callback);
	}

	public void LoadModules(HttpModule[] modules, string kind)
	{
		LoadModules(modules, kind, null, null);
	}

	/// <summary>
	/// kind is "weapon" or "subsystem"; its placeholder module ("empty-weapon",
	/// "empty-subsystem") is left out. The list keeps its place on screen, so the mount point is
	/// not used.
	/// </summary>
	public void LoadModules(HttpModule[] modules, string kind, Action callback, Transform mountingPoint)
	{
		Clear();

		foreach (HttpModule module in modules)
		{
			if (module.name == "empty-" + kind)
				continue;

			UIItemButton button = AddButton(module.name, module.name, module, OnModulePressed);
			button.SetIcon(UISpriteIconCollection.Instance.GetShopSprite(module.name));
			SetPrice(button, module.price, module.currencyId, module.rankId);
		}

		Show(1f, 0.2f, callback);
	}

	/// <summary>
	/// Buys the pressed ship or module; for a ship set it makes the set current.
	/// </summary>
	public void BuySelected()
	{
		if (m_selected is HttpShipset)
			outfitting.SelectShipset();
		else if (m_selected is HttpShip)
			outfitting.BuyShip((HttpShip)m_selected);
		else if (m_selected is HttpModule)
			outfitting.BuyModule((HttpModule)m_selected);
	}

	private void OnShipsetPressed(object item)
	{
		Select(item);
		outfitting.OnListShipsetSelected((HttpShipset)item);
	}

	private void OnShipPressed(object item)
	{
		Select(item);
		outfitting.OnListShipSelected((HttpShip)item);
	}

	private void OnModulePressed(object item)
	{
		Select(item);
		outfitting.OnListModuleSelected((HttpModule)item);
	}

	private void Select(object item)
	{
		m_selected = item;

		for (int i = 0; i < m_buttons.Count; i++)
		{
			m_buttons[i].Select(m_items[i] == item);
		}
	}

	private UIItemButton AddButton(string buttonName, string itemName, object item, Action<object> callback)
	{
		UIItemButton button = Instantiate(itemTemplate);
		button.transform.SetParent(container);
		// SetParent keeps the world scale, so the local scale is reset.
		button.transform.localScale = new Vector3(1f, 1f, 1f);
		button.gameObject.SetActive(true);
		button.name = "item-" + buttonName;
		button.SetLabel(Utilities.ItemNameToLocalizedName(itemName));
		button.Select(false);
		button.SetCallback(item, callback);

		m_buttons.Add(button);
		m_items.Add(item);

		return button;
	}

	/// <summary>
	/// Shows the price, and locks an item whose rank the player has not reached yet.
	/// </summary>
	private void SetPrice(UIItemButton button, int price, string currencyId, string rankId)
	{
		HttpCurrency currency = BackendManager.GetCurrency(currencyId);
		HttpRank rank = BackendManager.GetRank(rankId);

		button.SetAdditionalInfoLabel(price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name);
		button.SetRankLabel(rank.name);
		button.Lock(UserManager.Instance.userInfo.exp < rank.exp);
	}

	private void Clear()
	{
		foreach (UIItemButton button in m_buttons)
		{
			Destroy(button.gameObject);
		}

		m_buttons = new List<UIItemButton>();
		m_items = new List<object>();
		m_selected = null;
	}
}
