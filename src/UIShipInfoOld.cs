/*
 * Fills a ship stats panel from either a live SpaceShipFighter or backend ship records, and routes
 * its view, detail and buy or sell buttons to menu actions. Each CalculateStats overload stores
 * the ship set and ship id, wires the buttons to OnButtonPressed with a token string, derives
 * agility, speed and forsage values, and writes every stat through the Set methods. The Set
 * methods round each value and skip any Text field that is not assigned. Reset clears the stored
 * ship set, so a later press of the action button reaches OnEmptySlotPressed instead of OnBuy.
 * OnSell and OnBuy open a confirm dialog, then run a backend call, refresh the character data and
 * return to the garage.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;

public class UIShipInfoOld : UIWidget
{
    #region Properties

    /// <summary>
    /// Chooses the action button's token in both CalculateStats overloads: true gives "buy" and
    /// false gives "sell". Reset ignores it and always sets "buy".
    /// </summary>
    public bool isBuy;

    /// <summary>
    /// Stat labels. Any of them may be left unassigned, because each Set method checks for null
    /// before it writes.
    /// </summary>
    public Text weapons;
    public Text subsystems;
    public Text mass;
    public Text agility;
    public Text speed;
    public Text forsage;
    public Text shield;
    public Text hull;
    public Text dps;
    public Text alphaStrike;

    public Color valueColor;

    /// <summary>
    /// The fighter overload and Reset check these buttons for null. The backend-data overload uses
    /// all three directly, so they must be assigned before it is called.
    /// </summary>
    public UIActionButton viewButton;
    public UIActionButton detailButton; 
    public UIActionButton actionButton;

    /// <summary>
    /// Ship id that OnBuy looks up to get the name and price shown in its confirmation.
    /// </summary>
    private string m_shipId;
    /// <summary>
    /// Ship set behind the panel. OnButtonPressed treats null, which Reset sets, as an empty slot.
    /// </summary>
    private HttpShipset m_shipSet;

    #endregion

    #region Methods

    /// <summary>
    /// shipset must be non-null because its shipId is read first. A null shipFighter still
    /// configures all three buttons, then returns before any stat label is written, so the labels
    /// keep their old text.
    /// </summary>
    public virtual void CalculateStats(SpaceShipFighter shipFighter, HttpShipset shipset)
    {
        m_shipSet = shipset;
        m_shipId = shipset.shipId;

        if (viewButton != null)
        {
            viewButton.SetCallback(OnButtonPressed);
            viewButton.SetParams("view");
            viewButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("view"));
            viewButton.button.interactable = true;
        }
        
        if (detailButton != null)
        {
            detailButton.SetCallback(OnButtonPressed);
            detailButton.SetParams("detail");            
            detailButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("detail"));
            detailButton.button.interactable = true;
        } 

        if (actionButton != null)
        {
            string buttonName = string.Empty;

            if (isBuy == true)
                buttonName = "buy";
            else
                buttonName = "sell";

            actionButton.SetCallback(OnButtonPressed);
            actionButton.SetParams(buttonName);
            actionButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation(buttonName));
            actionButton.button.interactable = true;

            // With a ship loaded in the hangar, the action button's parent is shown only when the
            // user's exp reaches the rank exp of that loaded ship, not of shipset's ship. With no
            // ship loaded, the parent is always shown.
            if (HangarManager.Instance.hangarShipManager.loadedHttpShip != null)
            {
                HttpShip ship = BackendManager.GetShip(HangarManager.Instance.hangarShipManager.loadedHttpShip.shipId);
                HttpRank rank = BackendManager.GetRank(ship.rankId);

                if (UserManager.Instance.userInfo.exp >= rank.exp)                    
                    actionButton.transform.parent.gameObject.SetActive(true);                
                else
                    actionButton.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                actionButton.transform.parent.gameObject.SetActive(true);
            }
        }

        if (shipFighter == null)
            return;

        float currentDPS = 0f;
        float currentAlphaStrike = 0f;

        float currentMass = shipFighter.mass;

        // DPS adds each weapon's charge damage divided by its tempOfFire, and alpha strike adds
        // the raw damage; null slots are skipped. Example: two weapons with damage 100 and
        // tempOfFire 0.5 give a DPS of 400 and an alpha strike of 200.
        for (int i = 0; i < shipFighter.weapons.Count; i++)
        {
            if (shipFighter.weapons[i] == null)
                continue;

            currentDPS += shipFighter.weapons[i].charge.damage / shipFighter.weapons[i].tempOfFire;
            currentAlphaStrike += shipFighter.weapons[i].charge.damage;
        }

        for (int i = 0; i < shipFighter.subsystems.Count; i++)
        {
            if (shipFighter.subsystems[i] == null)
                continue;
        }

        // Agility averages the three current rotation rates and the three maximum rates, then
        // scales their sum by mass.
        float currentAgility = (shipFighter.spaceShipPhysicalBasedModel.pitch + shipFighter.spaceShipPhysicalBasedModel.yaw + shipFighter.spaceShipPhysicalBasedModel.roll) / 3f;
        float maxAgility = (shipFighter.spaceShipPhysicalBasedModel.maxPitch + shipFighter.spaceShipPhysicalBasedModel.maxYaw + shipFighter.spaceShipPhysicalBasedModel.maxRoll) / 3f;
        // Example: average rates of 30 and maximum rates of 60 with mass 70 give (30 + 60) / 30 *
        // 0.33 = 0.99, shown as 1. Mass has to stay above 40. At exactly 40 the divisor is zero,
        // and below 40 the result turns negative.
        float currentFullAgility = (currentAgility + maxAgility) / (currentMass - 40f) * 0.33f;

        // Example: engine power 800 and mass 100 give 800 / 100 / 0.8 = 10. Taking off 1.6% leaves
        // 9.84, which is shown as 9.8.
        float currentSpeed = shipFighter.spaceShipPhysicalBasedModel.engiePower / currentMass / 0.8f;
        float fullSpeed = currentSpeed - currentSpeed * 0.016f;

        SetWeapons(shipFighter.weaponSlots);
        SetSubsystems(shipFighter.subsystemSlots);
        SetMass(currentMass);
        SetAgility(currentFullAgility);
        SetSpeed(fullSpeed);
        // forsagePower is shown as a percentage above 1: a value of 1.5 becomes 50% and a value of
        // 1 becomes 0%.
        SetForsage(shipFighter.spaceShipPhysicalBasedModel.forsagePower * 100f - 100f);
        SetShield(shipFighter.shieldCapacity);
        SetHull(shipFighter.hullArmor);
        SetDps(currentDPS);
        SetAlphaStrike(currentAlphaStrike);
    }

    /// <summary>
    /// Reads the ship, rank, fighter and physical-model records for shipId. The "empty-ship" record
    /// resets the panel instead, and by then shipSet and shipId have already been stored.
    /// </summary>
    public virtual void CalculateStats(HttpShipset shipSet, string shipId)
    {
        m_shipSet = shipSet;
        m_shipId = shipId;

        if (BackendManager.GetShip(shipId).name == "empty-ship")
        {
            Reset();
            return;
        }

        HttpShip httpShip = BackendManager.GetShip(shipId);
        HttpRank httpRank = BackendManager.GetRank(httpShip.rankId);

        HttpShipFighter httpShipFighter = BackendManager.GetShipFighter(httpShip.shipFighterId);
        HttpShipPhysicalBasedModel httpShipPhysicalBasedModel = BackendManager.GetShipPhysicalBasedModel(httpShip.shipPhysicalBasedModelId);


        viewButton.SetCallback(OnButtonPressed);
        viewButton.SetParams("view");
        viewButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("view"));
        viewButton.button.interactable = true;

        detailButton.SetCallback(OnButtonPressed);
        detailButton.SetParams("detail");        
        detailButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("detail"));
        detailButton.button.interactable = true;

        // This overload gates on shipId's own rank. Below that rank, the action button's parent is
        // hidden and the button keeps whatever token and callback it had before.
        if (UserManager.Instance.userInfo.exp >= httpRank.exp)
        {
            string buttonName = string.Empty;

            if (isBuy == true)
                buttonName = "buy";
            else
                buttonName = "sell";

            actionButton.SetCallback(OnButtonPressed);
            actionButton.SetParams(buttonName);
            actionButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation(buttonName));
            actionButton.button.interactable = true;

            actionButton.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            actionButton.transform.parent.gameObject.SetActive(false);
        }

        float currentDPS = 0f;
        float currentAlphaStrike = 0f;

        // Backend values are cast to float and run through the same formulas as the fighter
        // overload, so matching inputs show the same agility, speed and forsage.
        float currentMass = (float)httpShipPhysicalBasedModel.mass;

        float currentAgility = (float)(httpShipPhysicalBasedModel.pitch + httpShipPhysicalBasedModel.yaw + httpShipPhysicalBasedModel.roll) / 3f;
        float maxAgility = (float)(httpShipPhysicalBasedModel.maxPitch + httpShipPhysicalBasedModel.maxYaw + httpShipPhysicalBasedModel.maxRoll) / 3f;
        float currentFullAgility = (currentAgility + maxAgility) / (currentMass - 40f) * 0.33f;

        float currentSpeed = (float)httpShipPhysicalBasedModel.enginePower / currentMass / 0.8f;
        float fullSpeed = currentSpeed - currentSpeed * 0.016f;

        SetWeapons(httpShipFighter.weaponSlots);
        SetSubsystems(httpShipFighter.subsystemSlots);
        SetMass(currentMass);
        SetAgility(currentFullAgility);
        SetSpeed(fullSpeed);
        SetForsage((float)httpShipPhysicalBasedModel.forsagePower * 100f - 100f);
        SetShield(httpShipFighter.shieldCapacity);
        SetHull(httpShipFighter.hullArmor);
        SetDps(currentDPS);
        SetAlphaStrike(currentAlphaStrike);
    }

    /// <summary>
    /// Blanks every stat to 0 and disables view and detail. The action button stays enabled as
    /// "buy" with its parent shown, and because m_shipSet is now null, pressing it opens the ship
    /// list.
    /// </summary>
    public void Reset()
    {
        m_shipSet = null;

        SetWeapons(0);
        SetSubsystems(0);
        SetMass(0f);
        SetAgility(0f);
        SetSpeed(0f);
        SetForsage(0f);
        SetShield(0f);
        SetHull(0f);
        SetDps(0f);
        SetAlphaStrike(0f);

        if (viewButton != null)
        {
            viewButton.SetCallback(OnButtonPressed);
            viewButton.SetParams("view");
            viewButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("view"));
            viewButton.button.interactable = false;
        }

        if (detailButton != null)
        {
            detailButton.SetCallback(OnButtonPressed);
            detailButton.SetParams("detail");
            detailButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("detail"));
            detailButton.button.interactable = false;
        }

        if (actionButton != null)
        {
            actionButton.SetCallback(OnButtonPressed);
            actionButton.SetParams("buy");
            actionButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("buy"));
            actionButton.button.interactable = true;
            actionButton.transform.parent.gameObject.SetActive(true);
        }
    }

    public void SetWeapons(int inputWeapons)
    {
        if (weapons != null)
        {
            weapons.text = inputWeapons.ToString();
        }
    }

    public void SetSubsystems(int inputSubsystems)
    {
        if (subsystems != null)
        {
            subsystems.text = inputSubsystems.ToString();
        }
    }

    /// <summary>
    /// Mass, agility, speed, forsage, DPS and alpha strike are rounded to one decimal, while shield
    /// and hull are rounded to whole numbers. ToString drops a trailing zero, so 12.0 shows as 12.
    /// </summary>
    public void SetMass(float inputMass)
    {
        if (mass != null)
        {
            mass.text = Math.Round(inputMass, 1).ToString();
        }
    }

    public void SetAgility(float inputAgility)
    {
        if (agility != null)
        {
            agility.text = Math.Round(inputAgility, 1).ToString();
        }
    }

    public void SetSpeed(float inputSpeed)
    {
        if (speed != null)
        {
            speed.text = Math.Round(inputSpeed, 1).ToString();
        }
    }

    public void SetForsage(float inputForsage)
    {
        if (forsage != null)
        {
            // The forsage label is the only one that gets a percent sign.
            forsage.text = Math.Round(inputForsage, 1).ToString() + "%";
        }
    }

    public void SetShield(float inputShield)
    {
        if (shield != null)
        {
            shield.text = Math.Round(inputShield, 0).ToString();
        }
    }

    public void SetHull(float inputHull)
    {
        if (hull != null)
        {
            hull.text = Math.Round(inputHull, 0).ToString();
        }
    }

    public void SetDps(float inputDps)
    {
        if (dps != null)
        {
            dps.text = Math.Round(inputDps, 1).ToString();
        }
    }

    public void SetAlphaStrike(float inputAlphaStrike)
    {
        if (alphaStrike != null)
        {
            alphaStrike.text = Math.Round(inputAlphaStrike, 1).ToString();
        }
    }

    /// <summary>
    /// Ignores its parameters and opens the ship list with the ship button type.
    /// </summary>
    public void OnEmptySlotPressed(Hashtable inputParams)
    {
        UIMainMenuController.Instance.ShowShipsList(UIModuleActionButton.ButtonType.ship);
    }

    /// <summary>
    /// Dispatches on the value stored under the "params" key, which matches the tokens passed to
    /// SetParams above. That key must be present because ToString is called on its value. Tokens
    /// without a case do nothing.
    /// </summary>
    public void OnButtonPressed(Hashtable buttonParams)
    {
        switch (buttonParams["params"].ToString())
        {
            case "view":

                UIMainMenuController.Instance.SwitchPanels(UIMenuController.MenuState.shipViewer);

                break;

            case "detail":

                // When this panel has no usable ship set, the details come from the user's current
                // ship set instead.
                if (m_shipSet == null || string.IsNullOrEmpty(m_shipSet.shipId) || BackendManager.GetShip(m_shipSet.shipId).name == "empty-ship")               
                {
                    OnSelectedShipDetailedInfo();
                    return;                  
                }

                OnShipDetailedInfo();

                break;

            case "sell":

                OnSell(buttonParams);

                break;

            case "buy":

                // A null ship set or an empty-ship set counts as an empty slot, so the press opens
                // the ship list instead of a purchase dialog.
                if (m_shipSet == null || BackendManager.GetShip(m_shipSet.shipId).name == "empty-ship")
                {
                    OnEmptySlotPressed(buttonParams);
                    return;

                }

                OnBuy(buttonParams);

                break;
        }
    }

    /// <summary>
    /// Builds the detail text for the user's current ship set and hands it, together with the
    /// localized name, to OnDetailedInfo. Returns without showing anything when there is no current
    /// set or it is the empty ship.
    /// </summary>
    public void OnSelectedShipDetailedInfo()
    {
        string shipName = string.Empty;

        HttpShipset shipSet = UserManager.Instance.GetCurrentShipSet();

        if (shipSet == null || BackendManager.GetShip(shipSet.shipId).name == "empty-ship")
        {
            return;
        }

        HttpShip httpShip = BackendManager.GetShip(shipSet.shipId);

        // The name is looked up as the term formed by the ship name plus "-name", not through
        // Utilities as in the other dialogs.
        shipName = I2.Loc.LocalizationManager.GetTermTranslation(httpShip.name + "-name");

        HttpShipFighter httpShipFighter = BackendManager.GetShipFighter(httpShip.shipFighterId);

        StringBuilder stringInfo = new StringBuilder();

        // One AppendLine() and three AppendLine(string.Empty) calls put four blank lines before
        // the weapons header.
        stringInfo.AppendLine();

        stringInfo.AppendLine(string.Empty);
        stringInfo.AppendLine(string.Empty);
        stringInfo.AppendLine(string.Empty);

        stringInfo.AppendLine(string.Format("{0}", I2.Loc.LocalizationManager.GetTermTranslation("weapons").ToUpper()));
        // Indexes shipSet.weapons up to weaponSlots, so the weapons array must hold at least that
        // many ids. Slot headers are numbered from 1.
        for (int i = 0; i < httpShipFighter.weaponSlots; i++)
        {
            stringInfo.AppendLine(string.Format("{0} {1}", I2.Loc.LocalizationManager.GetTermTranslation("slot").ToUpper(), i + 1));

            // A module named either "empty-weapon" or "empty-subsystem" prints the "empty" term
            // for the slot.
            if (BackendManager.GetModule(shipSet.weapons[i]).name == "empty-weapon" || BackendManager.GetModule(shipSet.weapons[i]).name == "empty-subsystem")
            {
                stringInfo.AppendLine(I2.Loc.LocalizationManager.GetTermTranslation("empty"));
            }
            else
            {
                HttpModule module = BackendManager.GetModule(shipSet.weapons[i]);

                stringInfo.Append(string.Format("{0}", string.Empty));

                // Only module types without a case of their own add the "unknown" term line under
                // the slot header.
                switch (BackendManager.GetModuleType(module.moduleTypeId).name)
                {
                    case "projectile":

                        break;

                    default:
                        stringInfo.AppendLine(string.Format("{0}", I2.Loc.LocalizationManager.GetTermTranslation("unknown")));
                        break;
                }
            }
        }

        stringInfo.AppendLine();

        stringInfo.AppendLine(string.Format("{0}", I2.Loc.LocalizationManager.GetTermTranslation("subsystems").ToUpper()));
        // Same pattern as the weapons loop, over subsystemSlots and shipSet.subsystems, so that
        // array must be at least as long as subsystemSlots.
        for (int i = 0; i < httpShipFighter.subsystemSlots; i++)
        {
            stringInfo.AppendLine(string.Format("{0} {1}", I2.Loc.LocalizationManager.GetTermTranslation("slot").ToUpper(), i + 1));

            if (BackendManager.GetModule(shipSet.subsystems[i]).name == "empty-weapon" || BackendManager.GetModule(shipSet.subsystems[i]).name == "empty-subsystem")
            {
                stringInfo.AppendLine(I2.Loc.LocalizationManager.GetTermTranslation("empty"));
            }
            else
            {
                HttpModule module = BackendManager.GetModule(shipSet.subsystems[i]);

                stringInfo.Append(string.Empty);

                switch (BackendManager.GetModuleType(module.moduleTypeId).name)
                {
                    case "radar":

                        break;

                    case "sightingSystem":

                        break;

                    default:
                        stringInfo.AppendLine(string.Format("{0}", I2.Loc.LocalizationManager.GetTermTranslation("unknown")));
                        break;
                }
            }
        }

        UIMainMenuController.Instance.OnDetailedInfo(shipName, stringInfo.ToString());
    }

    /// <summary>
    /// Reads m_shipSet.shipId, so m_shipSet must be non-null. OnButtonPressed checks this before
    /// calling. Every weapon and subsystem slot is listed with the "empty" term.
    /// </summary>
    public void OnShipDetailedInfo()
    {
        string shipName = string.Empty;

        HttpShip httpShip = BackendManager.GetShip(m_shipSet.shipId);
        shipName = Utilities.ItemNameToLocalizedName(httpShip.name);        

        HttpShipFighter httpShipFighter = BackendManager.GetShipFighter(httpShip.shipFighterId);

        StringBuilder stringInfo = new StringBuilder();

        stringInfo.AppendLine();

        stringInfo.AppendLine(string.Format("{0}", I2.Loc.LocalizationManager.GetTermTranslation("weapons").ToUpper()));
        for (int i = 0; i < httpShipFighter.weaponSlots; i++)
        {
            stringInfo.AppendLine(string.Format("{0} {1}", I2.Loc.LocalizationManager.GetTermTranslation("slot").ToUpper(), i + 1));
            stringInfo.AppendLine(I2.Loc.LocalizationManager.GetTermTranslation("empty"));
        }

        stringInfo.AppendLine();

        stringInfo.AppendLine(string.Format("{0}", I2.Loc.LocalizationManager.GetTermTranslation("subsystems").ToUpper()));
        for (int i = 0; i < httpShipFighter.subsystemSlots; i++)
        {
            stringInfo.AppendLine(I2.Loc.LocalizationManager.GetTermTranslation("empty"));
        }

        UIMainMenuController.Instance.OnDetailedInfo(shipName, stringInfo.ToString());
    }

    /// <summary>
    /// Sells the user's current ship set, not this panel's m_shipSet. The price shown is the set's
    /// CR price less the sell tax: 1000 CR with a 0.2 tax shows 800.
    /// </summary>
    public void OnSell(Hashtable inputParams)
    {
        HttpShip httpShip = BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId);

        string actionName = I2.Loc.LocalizationManager.GetTermTranslation("sell");
        string shipName = Utilities.ItemNameToLocalizedName(httpShip.name);        

        string content = string.Format("{0} {1} ({2} CR)?",
                                        actionName,                                         
                                        shipName,
                                        UserManager.Instance.GetCurrentShipSet().CalculateCRPrice() * (1f - UserManager.Instance.userInfo.sellTax));

        UIMainMenuController.Instance.notification.ShowFullNotification(content,
            I2.Loc.LocalizationManager.GetTermTranslation("yes"), "true", (Hashtable buttonParams) =>
            {
                // On "yes", shows a 0.5 processing state and closes the menu. After the sale
                // succeeds it removes the hangar ship and refetches character data. Only once that
                // fetch returns does it update the ship and user views, hide the dialog and open
                // the garage.
                UIMainMenuController.Instance.notification.SwitchToProcess(0.5f, I2.Loc.LocalizationManager.GetTermTranslation("hangar-data-processing"), () =>
                {
                    UIMainMenuController.Instance.OnMenuStateChange(((int)UIMenuController.MenuState.closed).ToString());
                    UserManager.Instance.SellShip(() =>
                    {
                        HangarManager.Instance.hangarShipManager.RemoveShip();

                        BackendManager.FetchFullCharacterData(ApplicationManager.OnError, (inputCharacter) =>
                        {
                            UIMainMenuController.Instance.OnShipUpdate(UserManager.Instance.GetCurrentShipSet());
                            UIMainMenuController.Instance.OnUserInfoUpdate(UserManager.Instance.userInfo);

                            UIMainMenuController.Instance.notification.Hide();

                            UIMainMenuController.Instance.OnMenuStateChange(((int)UIMenuController.MenuState.garage).ToString());
                        });
                    });
                });
            },

            I2.Loc.LocalizationManager.GetTermTranslation("no"), "false", (Hashtable buttonParams) =>
            {
                // Declining only hides the dialog.
                UIMainMenuController.Instance.notification.Hide();
            });
    }

    /// <summary>
    /// Buys the ship in m_shipId at its listed price. The flow follows OnSell, but it clears
    /// isShipChanged first and removes no hangar ship.
    /// </summary>
    public void OnBuy(Hashtable inputParams)
    {
        HttpShip httpShip = BackendManager.GetShip(m_shipId);

        string actionName = I2.Loc.LocalizationManager.GetTermTranslation("buy");
        string shipName = Utilities.ItemNameToLocalizedName(httpShip.name);

        string content = string.Format("{0} {1} ({2} CR)?",
                                        actionName, 
                                        shipName, 
                                        httpShip.price);


        UIMainMenuController.Instance.notification.ShowFullNotification(content,
            I2.Loc.LocalizationManager.GetTermTranslation("yes"), "true", (Hashtable buttonParams) =>
            {
                UIMainMenuController.Instance.notification.SwitchToProcess(0.5f, I2.Loc.LocalizationManager.GetTermTranslation("hangar-data-processing"), () =>
                {
                    UIMainMenuController.Instance.isShipChanged = false;
                    UIMainMenuController.Instance.OnMenuStateChange(((int)UIMenuController.MenuState.closed).ToString());
                    UserManager.Instance.BuyShip(m_shipId, () =>
                    {
                        BackendManager.FetchFullCharacterData(ApplicationManager.OnError, (inputCharacter) =>
                        {
                            UIMainMenuController.Instance.OnShipUpdate(UserManager.Instance.GetCurrentShipSet());
                            UIMainMenuController.Instance.OnUserInfoUpdate(UserManager.Instance.userInfo);

                            UIMainMenuController.Instance.notification.Hide();

                            UIMainMenuController.Instance.OnMenuStateChange(((int)UIMenuController.MenuState.garage).ToString());
                        });
                    });                                       
                });                
            },

            I2.Loc.LocalizationManager.GetTermTranslation("no"), "false", (Hashtable buttonParams) =>
            {

                // Declining also runs the ship list's back handler before hiding the dialog.
                UIMainMenuController.Instance.OnShipsBackButtonPressed(null);
                UIMainMenuController.Instance.notification.Hide();                
            });
    }
    #endregion
}
