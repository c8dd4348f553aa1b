/*
 * Builds a list of purchasable weapon or subsystem modules as action buttons, one per frame, on
 * top of the UIModulesMenu button handling. Init picks the list by button type and wires the back
 * button. Each Create*List method clears the old buttons, shows the container and starts a
 * coroutine. The coroutine sorts the backend modules and creates a button for each, labeled with
 * its generation and price. It locks modules above the player's rank, then calls completeCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIModulesList : UIModulesMenu {
    public Transform container;
    public UnityEngine.UI.Text label;
    public UIActionButton actionButton;

    public UIModulesList() : base() { }

    /// <summary>
    /// Hides the container after the base class clears its buttons, so an empty list is not left
    /// visible.
    /// </summary>
    public override void RemoveButtons() {
        base.RemoveButtons();

        container.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the weapon and subsystem types build a list. For any other type no coroutine starts and
    /// completeCallback is never called, but the back button is still wired.
    /// </summary>
    public void Init(System.Action<Hashtable> backCallback, UIModuleActionButton.ButtonType buttonType, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback, Action completeCallback) {
        switch (buttonType) {
            case UIModuleActionButton.ButtonType.weapon:
                CreateWeaponsList(completeCallback, buttonCallback);
                break;
            case UIModuleActionButton.ButtonType.subsystem:
                CreateSubsystemsList(completeCallback, buttonCallback);
                break;
        }

        SetBackButtonCallback(backCallback);
    }

    public void SetBackButtonCallback(System.Action<Hashtable> buttonCallback) {
        actionButton.SetCallback(buttonCallback);
    }

    /// <summary>
    /// Clears the previous buttons before starting a new build.
    /// </summary>
    public void CreateWeaponsList(System.Action completeCallback, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback) {
        RemoveButtons();

        container.gameObject.SetActive(true);
        StartCoroutine(CreateWeaponListProcess(completeCallback, buttonCallback));
    }

    public IEnumerator CreateWeaponListProcess(System.Action completeCallback, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback) {
        label.text = I2.Loc.LocalizationManager.GetTermTranslation("weapons");
        GameObject buttonTemplate = ResourceLoader.Instance.Load("ui/action-button", false);

        // Sorted by ascending price, with equal prices putting the higher moduleTypeId first. A
        // copy is sorted, so the backend's list keeps its own order.
        List<HttpModule> weapons = new List<HttpModule>(BackendManager.GetWeaponModules());
        weapons.Sort((HttpModule x, HttpModule y) => {
            Int32 compare = x.price.CompareTo(y.price);
            if (compare == 0) {
                compare = y.moduleTypeId.CompareTo(x.moduleTypeId);
            }

            return compare;
        });

        // The array is sized for every module, so the index of a skipped "empty-weapon" entry
        // holds no button.
        m_buttons = new UIModuleActionButton[weapons.Count];
        // Ranks are compared as integers parsed from the rank names. The player's rank is looked
        // up from their experience.
        Int32 rank = Int32.Parse(BackendManager.GetRank(UserManager.Instance.userInfo.exp).name);
        for (Int32 i = 0; i < weapons.Count; i++) {
            String moduleName = I2.Loc.LocalizationManager.GetTermTranslation(weapons[i].name);
            if (weapons[i].name == "empty-weapon") {
                continue;
            }
            Int32 moduleHttpRank = Int32.Parse(BackendManager.GetRank(weapons[i].rankId).name);
            String modulePrice = weapons[i].price.ToString();

            m_buttons[i] = CreateButton(container, buttonTemplate, moduleName, String.Format("{0}: {1}\n{2}: {3}", I2.Loc.LocalizationManager.GetTermTranslation("generation"), moduleHttpRank, I2.Loc.LocalizationManager.GetTermTranslation("price"), modulePrice), weapons[i]._id, buttonCallback);
            // The "slot" param is the index in this sorted list; for example, the third-cheapest
            // weapon gets "2".
            m_buttons[i].AddParams("slot", i.ToString());

            // A module above the player's rank is shown locked. With player rank 3, a generation 4
            // weapon is locked and a generation 3 one is not.
            if (rank < moduleHttpRank) {
                m_buttons[i].LockButton(true);
            } else {
                m_buttons[i].LockButton(false);
            }

            // Creating one button per frame spreads out the instantiation cost; completeCallback
            // runs only after the last button.
            yield return null;
        }

        if (completeCallback != null) {
            completeCallback();
        }
    }

    public void CreateSubsystemsList(System.Action completeCallback, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback) {
        RemoveButtons();

        container.gameObject.SetActive(true);
        StartCoroutine(CreateSubsystemsListProcess(completeCallback, buttonCallback));
    }

    public IEnumerator CreateSubsystemsListProcess(Action completeCallback, Action<UIModuleActionButton.ButtonType, Hashtable> buttonCallback) {
        label.text = I2.Loc.LocalizationManager.GetTermTranslation("subsystems");
        GameObject buttonTemplate = ResourceLoader.Instance.Load("ui/action-button", false);

        List<HttpModule> subsystems = new List<HttpModule>(BackendManager.GetSubsystemModules());
        subsystems.Sort((HttpModule x, HttpModule y) => {
            Int32 compare = x.price.CompareTo(y.price);
            if (compare == 0) {
                compare = y.moduleTypeId.CompareTo(x.moduleTypeId);
            }

            return compare;
        });

        m_buttons = new UIModuleActionButton[subsystems.Count];
        Int32 rank = Int32.Parse(BackendManager.GetRank(UserManager.Instance.userInfo.exp).name);
        for (Int32 i = 0; i < subsystems.Count; i++) {
            // Subsystem names go through the item-name localizer, while the weapons list uses the
            // plain term lookup.
            String moduleName = Utilities.ItemNameToLocalizedName(subsystems[i].name);
            if (subsystems[i].name == "empty-subsystem") {
                continue;
            }
            Int32 moduleHttpRank = Int32.Parse(BackendManager.GetRank(subsystems[i].rankId).name);
            String modulePrice = subsystems[i].price.ToString();

            m_buttons[i] = CreateButton(container, buttonTemplate, moduleName, String.Format("{0}: {1}\n{2}: {3}", I2.Loc.LocalizationManager.GetTermTranslation("generation"), moduleHttpRank, I2.Loc.LocalizationManager.GetTermTranslation("price"), modulePrice), subsystems[i]._id, buttonCallback);
            m_buttons[i].AddParams("slot", i.ToString());

            if (rank < moduleHttpRank) {
                m_buttons[i].LockButton(true);
            } else {
                m_buttons[i].LockButton(false);
            }

            yield return null;
        }

        if (completeCallback != null) {
            completeCallback();
        }
    }
}
