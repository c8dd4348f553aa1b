/*
 * Builds the shop list of every backend ship as buttons under the federtaion container, creating
 * one button per frame in a coroutine. Ships whose generation exceeds the player's are locked.
 * Init rebuilds the list and then sets the back button callback. RemoveButtons clears the base
 * menu's buttons and hides the container, and CreateShipsListProcess shows it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIShipsList : UIModulesMenu
{
    #region Properties    

    public Transform federtaion;
    public Transform pirates;
    public Transform taidilians;

    public UIActionButton actionButton;

    #endregion

    #region Methods   

    public override void RemoveButtons()
    {
        base.RemoveButtons();

        federtaion.gameObject.SetActive(false);        
    }

    public void Init(Action<Hashtable> backButtonCallback, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback, Action completeCallback)
    {        
        CreateShipsList(completeCallback, buttonCallback);        
        SetBackButtonCallback(backButtonCallback);
    }

    public void SetBackButtonCallback(Action<Hashtable> buttonCallback)
    {
        actionButton.SetCallback(buttonCallback);
    }

    public void CreateShipsList(Action completeCallback, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback)
    {
        RemoveButtons();

        StartCoroutine(CreateShipsListProcess(completeCallback, buttonCallback));
    }

    public IEnumerator CreateShipsListProcess(Action completeCallback, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback)
    {
        federtaion.gameObject.SetActive(true);

        GameObject buttonTemplate = ResourceLoader.Instance.Load("ui/ship-action-button", false);
        List<HttpShip> ships = new List<HttpShip>(BackendManager.GetAllShips());

        // Sorted by ascending price, so the cheapest ship gets the first button.
        ships.Sort((x, y) =>
        {
            return x.price.CompareTo(y.price);
        }); 

        // The array is sized for all ships, including "empty-ship". That ship is skipped below, so
        // its entry stays null.
        m_buttons = new UIModuleActionButton[ships.Count];

        // Rank names are parsed as integers, so a non-numeric name throws FormatException. The
        // player's rank is looked up from exp, and each ship's rank from its rankId.
        int rank = int.Parse(BackendManager.GetRank(UserManager.Instance.userInfo.exp).name);

        for (int i = 0; i < ships.Count; i++)
        {
            if (ships[i].name == "empty-ship")
                continue;

            string shipName = Utilities.ItemNameToLocalizedName(ships[i].name);
            int shipRank = int.Parse(BackendManager.GetRank(ships[i].rankId).name);

            Sprite sprite = UISpriteIconCollection.Instance.GetShopSprite(ships[i].name);

            m_buttons[i] = CreateButton(sprite, federtaion, buttonTemplate, shipName, string.Format("{0}: {1}\n{2}: {3}", 
                I2.Loc.LocalizationManager.GetTermTranslation("generation"), shipRank, I2.Loc.LocalizationManager.GetTermTranslation("price"), ships[i].price), ships[i]._id, buttonCallback);

            // Locked only when the ship's generation is higher than the player's; an equal
            // generation stays open.
            if (rank < shipRank)
            {
                m_buttons[i].LockButton(true);
            }
            else
            {
                m_buttons[i].LockButton(false);
            }

            // Yields after each button so creation is spread over frames. completeCallback runs
            // once, after the last button.
            yield return null;
        }
        
        if (completeCallback != null)
            completeCallback.Invoke();
    }

    #endregion
}
