/*
 * Reuses the module label's button array, container and screen tracking to show one button for the
 * ship itself. Pressing it opens the ship list.
 */
using UnityEngine;

public class UIScreenShipLabel : UIScreenModuleLabel
{
	public void Init(string shipId, Transform mountingPoint)
	{
		RemoveAllButtons();

		m_buttons = new UIBaseButton[1];

		m_mountingPoint = mountingPoint;

        m_buttons[0] = UIBaseButton.Instantiate(buttonTemplate);
        m_buttons[0].transform.SetParent(container);
        m_buttons[0].transform.localScale = new Vector3(1f, 1f, 1f);

        m_buttons[0].Init(BackendManager.GetShip(shipId));
        m_buttons[0].SetCallback(OnShipButtonPressed);
    }

	public void OnShipButtonPressed()
	{
		uiOutfitting.ShowShips();
	}
}
