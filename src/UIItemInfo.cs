using System;
using UnityEngine;

/// <summary>
/// Outfitting info panel. Ship sets and modules are shown on the ship set stats (a module as the
/// current set with that module in the chosen slot), ships on the ship stats. Each Load sets the
/// values that the following Compare calls are measured against.
/// </summary>
public class UIItemInfo : UIObject
{
	public UIShipsetInfo shipsetInfo;

	public UIShipInfo shipInfo;

	private int m_slotId;

	public void LoadShipset(HttpShipset shipset)
	{
		LoadShipset(shipset, null);
	}

	public void LoadShipset(HttpShipset shipset, Action callback)
	{
		ShowPanel(shipsetInfo);
		shipsetInfo.ShowShipset(shipset);
		Show(1f, 0.2f, callback);
	}

	public void CompareShipset(HttpShipset shipset)
	{
		// UIShipsetInfo.Compare needs a real ship, so the empty slot is shown on its own.
		if (BackendManager.GetShip(shipset.shipId).name == "empty-ship")
		{
			shipsetInfo.ShowShipset(shipset);
			return;
		}

		shipsetInfo.Compare(shipset);
	}

	public void LoadShip(HttpShip ship)
	{
		LoadShip(ship, null);
	}

	public void LoadShip(HttpShip ship, Action callback)
	{
		ShowPanel(shipInfo);
		shipInfo.ShowShip(ship);
		Show(1f, 0.2f, callback);
	}

	public void CompareShip(HttpShip ship)
	{
		shipInfo.Compare(ship);
	}

	/// <summary>
	/// slotId indexes the weapons or the subsystems of the current set, as the module is one or
	/// the other.
	/// </summary>
	public void LoadModule(int slotId, HttpModule module)
	{
		m_slotId = slotId;

		ShowPanel(shipsetInfo);
		shipsetInfo.ShowShipset(UserManager.Instance.GetCurrentShipSet());
		Show(1f, 0.2f, null);
	}

	public void CompareModule(HttpModule module)
	{
		HttpShipset current = UserManager.Instance.GetCurrentShipSet();

		// A copy, so the user's set is not changed by the preview.
		HttpShipset shipset = new HttpShipset();
		shipset.shipId = current.shipId;
		shipset.name = current.name;
		shipset.weapons = (string[])current.weapons.Clone();
		shipset.subsystems = (string[])current.subsystems.Clone();

		if (module.isWeapon)
			shipset.weapons[m_slotId] = module._id;
		else
			shipset.subsystems[m_slotId] = module._id;

		shipsetInfo.Compare(shipset);
	}

	private void ShowPanel(UIObject panel)
	{
		shipsetInfo.Show(panel == shipsetInfo ? 1f : 0f);
		shipInfo.Show(panel == shipInfo ? 1f : 0f);
	}
}
