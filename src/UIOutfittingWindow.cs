/*
 * Outfitting view for a ship set. It shows the ship's description and sell/buy buttons, plus one
 * button per weapon slot and one per subsystem slot. Init clears old buttons and rebuilds
 * everything from the ship set. Whenever UserManager reports a ship set change, the window
 * rebuilds with the new set and the last sell mode. Slot presses open either a module list for an
 * empty slot or the module window for a filled one. Buy and sell act on the user's current ship
 * set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIOutfittingWindow : UIWindowOld2
{
    public RectTransform weaponButtonsContainer;
    public RectTransform subsystemsButtonsContainer;

    public Text shipDescription;
    public UIButton sellButton;
    public UIButton buyButton;

    public HttpShipset currentHttpShipset { get; private set; }

    /// <summary>
    /// The last sell mode, kept so the rebuild in OnShipSetChange can reuse it.
    /// </summary>
    private bool showSellButton = false;

    private List<UIButton> allButtons = new List<UIButton>();

	public void Awake()
	{
        // This subscription is on a static event, so OnDestroy must remove it.
        UserManager.ShipSetsChangeEvent += OnShipSetChange;
	}

    public void OnDestroy()
    {
        UserManager.ShipSetsChangeEvent -= OnShipSetChange;
    }

    public void OnShipSetChange(string shipSetId)
    {
        // Rebuilds for whichever set changed, not only currentHttpShipset.
        Init(UserManager.Instance.GetShipSet(shipSetId), showSellButton);
    }

    public void Init(HttpShipset shipSetInfo, bool enableSellButton)
    {
        Debug.LogFormat("{0} {1} - {2}: init window, weapon buttons count - {3}, subsystem buttons count - {4}", 
            DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, shipSetInfo.weapons.Length, shipSetInfo.subsystems.Length);
        
        // Buttons are removed before InitProcess adds new ones, so the containers hold only the
        // current set's slots.
        RemoveAllButtons();
        InitProcess(shipSetInfo, enableSellButton, null);
    }

    public void Init(HttpShipset shipSetInfo, bool enableSellButton, Action callback)
	{
        Debug.LogFormat("{0} {1} - {2}: init window, buttons count - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, 
            shipSetInfo.weapons.Length + shipSetInfo.subsystems.Length);

        RemoveAllButtons();
        InitProcess(shipSetInfo, enableSellButton, callback);
	}

    private void InitProcess(HttpShipset shipSetInfo, bool enableSellButton, Action callback)
	{
		// These two fields are set before the buttons are made, because AddButton reads
		// showSellButton.
		currentHttpShipset = shipSetInfo;
		showSellButton = enableSellButton;

		HttpShip ship = BackendManager.GetShip(shipSetInfo.shipId);
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(Utilities.ItemNameToLocalizedDescription(ship.name));
		stringBuilder.AppendLine();
		stringBuilder.AppendLine(ship.ToString());
		shipDescription.text = stringBuilder.ToString();
        // As in the module window, sell and buy are enabled opposite to each other.
        sellButton.EnableButton(showSellButton);
        buyButton.EnableButton(!showSellButton);

        for (int i = 0; i < shipSetInfo.weapons.Length; i++)
        {
            // The slot id is the array index. For example, the third weapon gets slot "2" and the
            // weapons window type.
            AddButton(ResourceLoader.Instance.Load("ui/module-button", false), weaponButtonsContainer, OnWeaponButtonPressed, shipSetInfo.weapons[i], UIModulesWindow.WindowType.wepons, i);
        }

        for (int i = 0; i < shipSetInfo.subsystems.Length; i++)
        {
            AddButton(ResourceLoader.Instance.Load("ui/module-button", false), subsystemsButtonsContainer, OnSubsystemButtonPressed, shipSetInfo.subsystems[i], UIModulesWindow.WindowType.subsystems, i);
        }

        callback?.Invoke();
    }

    private void AddButton(GameObject loadedObjectTemplate, RectTransform container, Action<string[], UIModulesWindow.WindowType> callback, string moduleId, UIModulesWindow.WindowType wType, int slotId)
    {
        Debug.LogFormat("{0} {1} - {2}: add new button, inputParams - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, moduleId);

        // Init runs before parenting, so the label is set first.
        UIModuleButton newButton = Instantiate(loadedObjectTemplate).GetComponent<UIModuleButton>();
        newButton.Init(new string[2] { moduleId, slotId.ToString() }, wType, callback);
        newButton.transform.SetParent(container);
        newButton.transform.localScale = new Vector3(1f, 1f, 1f);
        // Slot buttons are interactable only in sell mode.
        newButton.EnableButton(showSellButton);
        newButton.gameObject.SetActive(true);
        allButtons.Add(newButton);
    }

    public void RemoveAllButtons()
    {
        Debug.LogFormat("{0} {1} - {2}: remove all buttons, count - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, allButtons.Count);

        foreach (UIButton currentButton in allButtons)
        {
            Destroy(currentButton.gameObject);
        }

        allButtons = new List<UIButton>();
    }

    public void OnWeaponButtonPressed(string[] inputParams, UIModulesWindow.WindowType wType)
    {
        string emptyWeaponCode = "empty-weapon";
        string emptySubsystemCode = "empty-subsystem";

        // A slot is treated as empty for "empty", "empty-weapon" or "empty-subsystem".
        bool isEmpty = inputParams[0].Equals("empty") || inputParams[0].Equals(emptyWeaponCode) || inputParams[0].Equals(emptySubsystemCode);

        if (isEmpty)
        {
            // Weapon slots that are empty always open the weapons list, whatever wType is.
            HangarUIManager.Instance.OpenWeaponsWindow(int.Parse(inputParams[1]), isEmpty);
        }
        else
        {
            // isEmpty is false here, so the module window opens with selling disabled.
            HangarUIManager.Instance.OpenModuleWindow(inputParams[0], int.Parse(inputParams[1]), wType, isEmpty);
        }
    }

    public void OnSubsystemButtonPressed(string[] inputParams, UIModulesWindow.WindowType wType)
    {
        string emptyWeaponCode = "empty-weapon";
        string emptySubsystemCode = "empty-subsystem";

        bool isEmpty = inputParams[0].Equals("empty") || inputParams[0].Equals(emptyWeaponCode) || inputParams[0].Equals(emptySubsystemCode);

        // Subsystem buttons choose the list by wType. A type other than weapons or subsystems does
        // nothing.
        if (isEmpty)
        {
            switch (wType)
            {
                case UIModulesWindow.WindowType.wepons:
                    HangarUIManager.Instance.OpenWeaponsWindow(int.Parse(inputParams[1]), isEmpty);
                    break;
                case UIModulesWindow.WindowType.subsystems:
                    HangarUIManager.Instance.OpenSubsystemsWindow(int.Parse(inputParams[1]), isEmpty);
                    break;
                default:
                    break;
            }
        }
        else
        {
            HangarUIManager.Instance.OpenModuleWindow(inputParams[0], int.Parse(inputParams[1]), wType, isEmpty);
        }
    }

    public void OnBuyShipButtonPressed()
    {
        // On completion, this window and the shipyard window are closed.
        HangarUIManager.Instance.BuyShip(UserManager.Instance.userInfo.currentShipSetId, currentHttpShipset, () =>
        {
            Close();
            HangarUIManager.Instance.CloseShipyardWindow();
        });
    }

    public void OnSellShipButtonPressed()
    {
        // Selling closes only this window.
        HangarUIManager.Instance.SellShip(UserManager.Instance.userInfo.currentShipSetId, () =>
        {
            Close();
        });
    }
}
