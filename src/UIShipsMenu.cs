/*
 * Lists the player's own ship sets as buttons showing name, generation and sell value, followed by
 * an add button. Init wires the add button, clears the old buttons and starts a coroutine that
 * creates one button per frame. Each entry keeps the same index as userInfo.shipSets, and empty
 * slots show the "empty" term and icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIShipsMenu : UIModulesMenu
{
    #region Properties    

    public Transform container;
    public UIModuleActionButton addButton;

    #endregion

    #region Methods   

    public override void RemoveButtons()
    {
        base.RemoveButtons();

        container.gameObject.SetActive(false);        
    }

    public void Init(Action<Hashtable> addButtonCallback, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback, Action completeCallback)
    {
        addButton.SetCallback(addButtonCallback);

        RemoveButtons();
        CreateShipsList(completeCallback, buttonCallback);        
    }

    public void CreateShipsList(Action completeCallback, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback)
    {            
        StartCoroutine(CreateShipsListProcess(completeCallback, buttonCallback));
    }

    public IEnumerator CreateShipsListProcess(Action completeCallback, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback)
    {
        container.gameObject.SetActive(true);

        GameObject buttonTemplate = ResourceLoader.Instance.Load("ui/ship-action-button", false);
        List<HttpShip> ships = new List<HttpShip>();        
            
        foreach (var shipset in UserManager.Instance.userInfo.shipSets)
        {    
            HttpShip ship = null;

            if (BackendManager.GetShip(shipset.shipId).name != "empty-ship")
            {
                ship = BackendManager.GetShip(shipset.shipId);
            }

            // An empty-ship slot adds null, so ships[i] stays aligned with shipSets[i], which the
            // next loop reads for price and id.
            ships.Add(ship);
        }        

        m_buttons = new UIModuleActionButton[ships.Count];

        int rank = int.Parse(BackendManager.GetRank(UserManager.Instance.userInfo.exp).name);

        for (int i = 0; i < ships.Count; i++)
        {
            string shipName = I2.Loc.LocalizationManager.GetTermTranslation("empty");
            Sprite sprite = UISpriteIconCollection.Instance.GetShopSprite("empty-ship");
            // Empty slots keep rank 0, so they are never locked while the player's rank is 0 or
            // more.
            int shipRank = 0;

            // The displayed price is the sell value: 1000 CR with a 0.2 sell tax shows 800.
            float price = UserManager.Instance.userInfo.shipSets[i].CalculateCRPrice();

            if (ships[i] != null)
            {
                shipName = Utilities.ItemNameToLocalizedName(ships[i].name);
                shipRank = int.Parse(BackendManager.GetRank(ships[i].rankId).name);

                sprite = UISpriteIconCollection.Instance.GetShopSprite(ships[i].name);
            }

            m_buttons[i] = CreateButton(sprite, container, buttonTemplate, shipName, string.Format("{0}: {1}\n{2}: {3}", I2.Loc.LocalizationManager.GetTermTranslation("generation"), shipRank, I2.Loc.LocalizationManager.GetTermTranslation("price"),
                price * (1f - UserManager.Instance.userInfo.sellTax)), UserManager.Instance.userInfo.shipSets[i]._id.ToString(), buttonCallback);

            // The "slot" param carries the entry's index in userInfo.shipSets.
            m_buttons[i].AddParams("slot", i.ToString());

            // Locked only when the ship's generation is higher than the player's rank.
            if (shipRank > rank)
            {
                m_buttons[i].LockButton(true);
            }
            else
            {
                m_buttons[i].LockButton(false);
            }
            yield return null;
        }

        // SetAsLastSibling moves the add button to the end of its parent's children, after any
        // buttons created under the same parent.
        addButton.transform.SetAsLastSibling();

        if (completeCallback != null)
            completeCallback.Invoke();
    }

    #endregion
}
