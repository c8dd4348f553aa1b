/*
 * Builds a row of buttons over a ship, one per module id. LateUpdate keeps the row on the screen
 * position of a 3D mounting point. Pressing a button opens the outfitting module list for that
 * slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenModuleLabel : MonoBehaviour
{
	public Text modulesCount;
	public RectTransform container;
	public UIBaseButton buttonTemplate;
	public UIOutfitting uiOutfitting;

	protected UIBaseButton[] m_buttons;
	protected Transform m_mountingPoint;
	public bool isWeapon;

	public void Init(int slotId, string[] modules, Transform mountingPoint)
	{
		// Destroys the buttons from the previous Init before building new ones.
		RemoveAllButtons();

		m_buttons = new UIBaseButton[modules.Length];

		modulesCount.text = modules.Length.ToString();

		m_mountingPoint = mountingPoint;

		for(int i = 0; i < modules.Length; i++)
		{
			m_buttons[i] = UIBaseButton.Instantiate(buttonTemplate);
			m_buttons[i].transform.SetParent(container);
			// SetParent keeps the world scale, so the local scale is reset to 1 under the
			// container.
			m_buttons[i].transform.localScale = new Vector3(1f, 1f, 1f);

			// A slotId of -1 gives each button its own index (0, 1, 2, …); any other slotId is
			// shared by all buttons in the row.
			m_buttons[i].Init(BackendManager.GetModule(modules[i]), slotId == -1 ? i : slotId);
			m_buttons[i].SetCallback(OnButtonPressed);
		}
	}

	public virtual void OnButtonPressed(int id, HttpModule module)
	{
		uiOutfitting.ShowModules(id, module, isWeapon);
	}

	public void RemoveAllButtons()
	{
		if(m_buttons == null)
			return;

		foreach(var button in m_buttons)
		{
			if(button != null)
			{
				Destroy(button.gameObject);
			}
		}

		m_buttons = null;
	}

	/// <summary>
	/// Runs after the frame's updates, so the label follows the mounting point's final position.
	/// Weapon labels sit 0.4 world units above their mount.
	/// </summary>
	public void LateUpdate()
	{
		if(m_mountingPoint != null)
		{
            transform.position = Camera.main.WorldToScreenPoint(m_mountingPoint.position + (isWeapon ? Vector3.up * 0.4f : Vector3.zero));
        }
	}
}
