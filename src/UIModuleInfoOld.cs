/*
 * Drives an info panel for one ship module slot. Configure stores the module, resets the panel and
 * hides the stat icons one per frame. Only after that does it wire the view, detail and buy/sell
 * buttons and fill the stats that match the module's backend type. Each Set* helper writes one
 * formatted value and shows its widget, so a stat is visible only if its setter ran after the last
 * hide. Button presses return to OnButtonPressed, which opens the viewer, detail info or module
 * list, or shows a confirm dialog that buys or sells through UserManager and then reloads
 * character data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIModuleInfoOLD : UIWidget {
    /// <summary>
    /// Selects the "buy" or "sell" action; Configure overwrites it on each call.
    /// </summary>
    public bool isBuy;
    public Text moduleName;
    public UIDynamicDescriptionLoader faction;
    public UIDynamicDescriptionLoader battleRating;
    public UIDynamicDescriptionLoader generation;
    public Text description;
    public Color valueColor;
    public UIStatIcon mass;
    public UIStatIcon tracking;
    public UIStatIcon charges;
    public UIStatIcon reload;
    public UIStatIcon dispersion;
    public UIStatIcon dps;
    public UIStatIcon speed;
    public UIStatIcon alphaStrike;
    public UIStatIcon tempOfFire;
    public UIStatIcon locking;
    public UIStatIcon range;
    public UIStatIcon agility;
    public UIStatIcon forsage;
    public UIStatIcon shield;
    public UIStatIcon shieldRecharge;
    public UIStatIcon hull;
    public UIStatIcon angle;
    public UIActionButton viewButton;
    public UIActionButton detailButton;
    public UIActionButton actionButton;

    /// <summary>
    /// The module the panel shows. Null, or a name of "empty-weapon" or "empty-subsystem", marks an
    /// empty slot, and OnButtonPressed and OnDetailedInfo check for this before using the module.
    /// </summary>
    private HttpModule m_currentHttpModule;
    /// <summary>
    /// Slot index passed to the hangar camera and to the UserManager buy and sell calls; only
    /// SetSlotId writes it.
    /// </summary>
    private Int32 m_slotId;
    /// <summary>
    /// Stored by Configure so that a buy press on an empty slot opens the matching weapon or
    /// subsystem list.
    /// </summary>
    private UIModuleActionButton.ButtonType m_buttonType;

    public UIModuleInfoOLD()
        : base() { }

    /// <summary>
    /// Starts the stat-icon hide coroutine, then loads placeholder text with the buttons locked.
    /// </summary>
    public void Start() {
        DisableAll(null);
        ResetInfo();
    }

    /// <summary>
    /// Puts the panel into its placeholder state: "empty" texts, zero in the stat icons (each
    /// setter also shows its icon), and all three buttons non-interactable until Configure enables
    /// them again.
    /// </summary>
    public void ResetInfo() {
        m_currentHttpModule = null;

        SetModuleName(I2.Loc.LocalizationManager.GetTermTranslation("empty"));
        SetFaction(I2.Loc.LocalizationManager.GetTermTranslation("empty"));
        SetBattleRating(0);
        SetGeneration("0");
        SetDescription(I2.Loc.LocalizationManager.GetTermTranslation("empty"));
        SetMass(0);
        SetTracking(0);
        SetCharges(0);
        SetReload(0);
        SetDispersion(0);
        SetDps(0);
        SetSpeed(0);
        SetAlphaStrike(0);
        SetTempOfFire(0);
        SetLocking(0);
        SetRange(0);
        SetAgility(0);
        SetForsage(0);
        SetShield(0);
        SetHull(0);
        SetAngle(0);

        viewButton.button.interactable = false;
        detailButton.button.interactable = false;
        actionButton.button.interactable = false;
    }

    public void SetSlotId(Int32 slotId) {
        m_slotId = slotId;
    }

    /// <summary>
    /// Order matters. ResetInfo clears the panel synchronously, and the fields are stored so the
    /// button handlers see this module. The stat icons are then hidden over several frames, and
    /// only the lambda passed to DisableAll fills in the new values. callback runs after that fill
    /// for both empty and real modules, so a caller should wait for it rather than read the panel
    /// when Configure returns.
    /// </summary>
    public void Configure(UIModuleActionButton.ButtonType buttonType, HttpModule moduleInfo, Boolean buy, System.Action callback) {
        ResetInfo();
        m_currentHttpModule = moduleInfo;
        m_buttonType = buttonType;
        isBuy = buy;

        // Buttons are made interactable even for a null or placeholder module, but for one the
        // "sell" action button is turned off again below; a "buy" press on an empty slot opens
        // the module list instead.
        DisableAll(() => {
            viewButton.SetCallback(OnButtonPressed);
            viewButton.SetParams("view");
            viewButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("view"));
            viewButton.button.interactable = true;

            detailButton.SetCallback(OnButtonPressed);
            detailButton.SetParams("detail");
            detailButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("detail"));
            detailButton.button.interactable = true;

            // The action button's param string is also its localization term, so the label reads
            // the translated "buy" or "sell".
            String param = String.Empty;
            if (isBuy) {
                param = "buy";
            } else {
                param = "sell";
            }

            actionButton.SetCallback(OnButtonPressed);
            actionButton.SetParams(param);
            actionButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation(param));
            actionButton.button.interactable = true;

            if (moduleInfo == null ||
                moduleInfo.name == "empty-weapon" ||
                moduleInfo.name == "empty-subsystem") {
                // An empty slot has nothing to sell.
                actionButton.button.interactable = isBuy;
                if (callback != null) {
                    callback();
                }

                return;
            }

            // Header values: the faction is always the translated "federation" term, and the
            // battle rating is 0 for every module. The generation is the name of the rank looked
            // up by the module's rankId.
            String localizedName = Utilities.ItemNameToLocalizedName(moduleInfo.name);
            String localizedDescription = Utilities.ItemNameToLocalizedDescription(moduleInfo.name);
            String factionName = I2.Loc.LocalizationManager.GetTermTranslation("federation");
            Int32 rating = 0;
            HttpRank rank = BackendManager.GetRank(moduleInfo.rankId);

            SetModuleName(localizedName);
            SetDescription(localizedDescription);
            SetFaction(factionName);
            SetBattleRating(rating);
            SetGeneration(rank.name);

            // Stats are picked by the backend module type name. A launcher, or any type name not
            // listed here, leaves every stat icon hidden after the hide that ran first.
            HttpModuleType moduleType = BackendManager.GetModuleType(moduleInfo.moduleTypeId);
            switch (moduleType.name) {
                case "projectile":
                    // Projectile stats come from the detail record reached through the module's
                    // moduleDetailId. DPS and alpha strike are computed by the HttpModule itself.
                    HttpProjectile projectileInfo = BackendManager.GetProjectile(BackendManager.GetModule(moduleInfo._id).moduleDetailId);
                    SetMass((float)projectileInfo.mass);
                    SetTracking((float)projectileInfo.trackingSpeed);
                    SetCharges(projectileInfo.chargeCount);
                    SetReload((float)projectileInfo.rechargeTime);
                    SetDps(moduleInfo.GetDPS());
                    SetAlphaStrike(moduleInfo.GetAlphaStrike());
                    SetDispersion((float)projectileInfo.dispersion);
                    SetTempOfFire((float)projectileInfo.tempOfFire);
                    break;
                case "launcher":
                    break;
                case "afterburnerinjector":
                    HttpAfterburnerInjector afterburnerInfo = BackendManager.GetAfterburnerInjector(BackendManager.GetModule(moduleInfo._id).moduleDetailId);
                    // boostFactor is a fraction; for example, 0.25 is shown as "+25%".
                    SetForsagePercentBonus((float)afterburnerInfo.boostFactor);
                    break;
                case "engineinjector":
                    // These subsystem types are read from an object that ResourceBuildManager
                    // builds from the module with BuildType.dummy, not from a backend detail
                    // record.
                    EngineInjector engineInfo = ResourceBuildManager.Instance.BuildEngineInjector(moduleInfo, ResourceBuildManager.BuildType.dummy);
                    SetSpeedPercentBonus(engineInfo.boostFactor);
                    break;
                case "hulloptimization":
                    HullOptimization hullInfo = ResourceBuildManager.Instance.BuildHullOptimization(moduleInfo, ResourceBuildManager.BuildType.dummy);
                    // The mass factor is displayed as a reduction, so 0.1 becomes "-10%".
                    SetMassPercentBonus(hullInfo.massFactor);
                    break;
                case "thrustersinjector":
                    ThrustersInjector thrustersInfo = ResourceBuildManager.Instance.BuildThrustersInjector(moduleInfo, ResourceBuildManager.BuildType.dummy);
                    SetAgilityPercentBonus(thrustersInfo.boostFactor);
                    break;
                case "shieldextender":
                    ShieldExtender shieldInfo = ResourceBuildManager.Instance.BuildShieldExtender(moduleInfo, ResourceBuildManager.BuildType.dummy);
                    // The shield extender's value is an absolute amount, rounded to a whole number
                    // and shown with a leading "+".
                    SetShieldBonus(shieldInfo.shield);
                    break;
                case "shieldrecharger":
                    ShieldRecharger shieldRechargeInfo = ResourceBuildManager.Instance.BuildShieldRecharger(moduleInfo, ResourceBuildManager.BuildType.dummy);
                    SetShieldRechargeBonus(shieldRechargeInfo.boostFactor);
                    break;
                case "radar":
                    // A radar fills four icons: mass, locking speed, locking range, and the
                    // locking field shown in the angle icon.
                    HttpRadar radarInfo = BackendManager.GetRadar(BackendManager.GetModule(moduleInfo._id).moduleDetailId);
                    SetMass((float)radarInfo.mass);
                    SetLocking((float)radarInfo.lockingSpeed);
                    SetRange((float)radarInfo.lockingRange);
                    SetAngle((float)radarInfo.lockingField);
                    break;
                case "sightingSystem":
                    HttpSightingSystem sightingInfo = BackendManager.GetSightingSystem(BackendManager.GetModule(moduleInfo._id).moduleDetailId);
                    SetMass((float)sightingInfo.mass);
                    break;
            }

            if (callback != null) {
                callback();
            }
        });
    }

    /// <summary>
    /// Starts the frame-by-frame hide; callback runs when the hide completes.
    /// </summary>
    public void DisableAll(System.Action callback) {
        // A hide still running from an earlier call is dropped, so its callback never fills the
        // panel with an earlier module.
        StopAllCoroutines();
        StartCoroutine(DisableProcess(callback));
    }

    /// <summary>
    /// Hides the stat icons in a fixed order, one per frame, yielding after each. With 17 icons,
    /// the callback runs after the 17th yield.
    /// </summary>
    private IEnumerator DisableProcess(System.Action callback) {
        mass.gameObject.SetActive(false);
        yield return null;
        tracking.gameObject.SetActive(false);
        yield return null;
        charges.gameObject.SetActive(false);
        yield return null;
        reload.gameObject.SetActive(false);
        yield return null;
        dispersion.gameObject.SetActive(false);
        yield return null;
        dps.gameObject.SetActive(false);
        yield return null;
        speed.gameObject.SetActive(false);
        yield return null;
        alphaStrike.gameObject.SetActive(false);
        yield return null;
        tempOfFire.gameObject.SetActive(false);
        yield return null;
        locking.gameObject.SetActive(false);
        yield return null;
        range.gameObject.SetActive(false);
        yield return null;
        agility.gameObject.SetActive(false);
        yield return null;
        forsage.gameObject.SetActive(false);
        yield return null;
        shield.gameObject.SetActive(false);
        yield return null;
        shieldRecharge.gameObject.SetActive(false);
        yield return null;
        hull.gameObject.SetActive(false);
        yield return null;
        angle.gameObject.SetActive(false);
        yield return null;

        if (callback != null) {
            callback();
        }
    }

    /// <summary>
    /// Routes a press from any of the three buttons by the "params" entry that Configure stored on
    /// the button through SetParams.
    /// </summary>
    public void OnButtonPressed(Hashtable buttonParams) {
        String param = buttonParams["params"].ToString();
        switch (param) {
            case "view":
                // Opens the weapon viewer and orbits the hangar camera around the weapon in
                // m_slotId.
                UIMainMenuController.Instance.SwitchPanels(UIMenuController.MenuState.weaponViewer);
                UIMainMenuController.Instance.hangarCamera.ActiveWeaponCameraOrbit(m_slotId, -4.0f);
                break;
            case "detail":
                OnDetailedInfo();
                break;
            case "sell":
                OnSell(buttonParams);
                break;
            case "buy":
                // A "buy" press on an empty slot picks a module instead: the list for m_buttonType
                // opens and no purchase dialog appears.
                if (m_currentHttpModule == null ||
                    m_currentHttpModule.name == "empty-weapon" ||
                    m_currentHttpModule.name == "empty-subsystem") {
                    OnEmptySlotPressed(buttonParams);
                    return;
                }

                OnBuy(buttonParams);
                break;
        }
    }

    /// <summary>
    /// inputParams is not read; the list type comes from the value Configure stored.
    /// </summary>
    public void OnEmptySlotPressed(Hashtable inputParams) {
        UIMainMenuController.Instance.ShowModulesList(m_buttonType);
    }

    /// <summary>
    /// Does nothing for an empty slot. Otherwise it hands the localized name and the
    /// StringBuilder's text to the main menu controller.
    /// </summary>
    public void OnDetailedInfo() {
        if (m_currentHttpModule == null ||
            m_currentHttpModule.name == "empty-weapon" ||
            m_currentHttpModule.name == "empty-subsystem") {
            return;
        }

        String moduleName = Utilities.ItemNameToLocalizedName(m_currentHttpModule.name);
        StringBuilder sb = new StringBuilder();

        HttpModuleType moduleType = BackendManager.GetModuleType(m_currentHttpModule.moduleTypeId);
        switch (moduleType.name) {
            case "projectile":
                break;
            case "radar":
                break;
            case "sightingSystem":
                break;
        }

        UIMainMenuController.Instance.OnDetailedInfo(moduleName, sb.ToString());
    }

    /// <summary>
    /// Asks for confirmation at the net sale price, price × (1 − sellTax); a price of 1000 with
    /// sellTax 0.2 shows "(800 CR)". On "yes" it shows a processing notice, closes the menu,
    /// removes the module from the hangar ship slot and asks UserManager to sell. When the sale
    /// completes, full character data is refetched, then the ship, user info and outfitting menu
    /// are refreshed in that order. "No" only hides the dialog.
    /// </summary>
    public void OnSell(Hashtable inputParams) {
        String buttonText = I2.Loc.LocalizationManager.GetTermTranslation("sell");
        String localizedName = Utilities.ItemNameToLocalizedName(m_currentHttpModule.name);
        String text = String.Format("{0} {1} ({2} CR)?", buttonText, localizedName, (m_currentHttpModule.price * (1 - UserManager.Instance.userInfo.sellTax)));

        UIMainMenuController.Instance.notification.ShowFullNotification(text, I2.Loc.LocalizationManager.GetTermTranslation("yes"), "true", (Hashtable buttonParams) => {
            UIMainMenuController.Instance.notification.SwitchToProcess(0.5f, I2.Loc.LocalizationManager.GetTermTranslation("hangar-data-processing"), () => {
                // The menu state enum is passed as its integer value in string form.
                UIMainMenuController.Instance.OnMenuStateChange(((int)UIMenuController.MenuState.closed).ToString());

                // The hangar model is updated before the sell request is sent, not in the
                // request's completion callback.
                HangarManager.Instance.hangarShipManager.RemoveModuleFromSlot(m_currentHttpModule, m_slotId);

                UserManager.Instance.SellModule(m_slotId, m_currentHttpModule.isWeapon, () => {
                    // The refetch makes the ship set and user info match the server's state before
                    // the panels are rebuilt from them.
                    BackendManager.FetchFullCharacterData(ApplicationManager.OnError, (inputCharacter) => {
                        UIMainMenuController.Instance.OnShipUpdate(UserManager.Instance.GetCurrentShipSet());
                        UIMainMenuController.Instance.OnUserInfoUpdate(UserManager.Instance.userInfo);
                        UIMainMenuController.Instance.notification.Hide();

                        UIMainMenuController.Instance.OnMenuStateChange(((int)UIMenuController.MenuState.outfitting).ToString());
                    });
                });
            });
        }, I2.Loc.LocalizationManager.GetTermTranslation("no"), "false", (Hashtable buttonParams) => {
            UIMainMenuController.Instance.notification.Hide();
        });
    }

    /// <summary>
    /// Follows the same confirm-then-process flow as OnSell, but at the full price with no tax and
    /// without changing the hangar model before the request. isModuleChanged is cleared before the
    /// purchase, and on completion SwitchPanels opens the outfitting panel. "No" also sends a back
    /// press to the main menu before hiding the dialog.
    /// </summary>
    public void OnBuy(Hashtable inputParams) {
        String buttonText = I2.Loc.LocalizationManager.GetTermTranslation("buy");
        String localizedName = Utilities.ItemNameToLocalizedName(m_currentHttpModule.name);
        String text = String.Format("{0} {1} ({2} CR)?", buttonText, localizedName, m_currentHttpModule.price);

        UIMainMenuController.Instance.notification.ShowFullNotification(text, I2.Loc.LocalizationManager.GetTermTranslation("yes"), "true", (Hashtable buttonParams) => {
            UIMainMenuController.Instance.notification.SwitchToProcess(0.5f, I2.Loc.LocalizationManager.GetTermTranslation("hangar-data-processing"), () => {
                UIMainMenuController.Instance.isModuleChanged = false;
                UIMainMenuController.Instance.OnMenuStateChange(((int)UIMenuController.MenuState.closed).ToString());

                UserManager.Instance.BuyModule(m_currentHttpModule._id, m_slotId, () => {
                    BackendManager.FetchFullCharacterData(ApplicationManager.OnError, (inputCharacter) => {
                        UIMainMenuController.Instance.OnShipUpdate(UserManager.Instance.GetCurrentShipSet());
                        UIMainMenuController.Instance.OnUserInfoUpdate(UserManager.Instance.userInfo);
                        UIMainMenuController.Instance.notification.Hide();

                        UIMainMenuController.Instance.SwitchPanels(UIMenuController.MenuState.outfitting);
                    });
                });
            });
        }, I2.Loc.LocalizationManager.GetTermTranslation("no"), "false", (Hashtable buttonParams) => {
            UIMainMenuController.Instance.OnBackButtonPressed(null);
            UIMainMenuController.Instance.notification.Hide();
        });
    }

    /// <summary>
    /// The header setters write their text or value and show the widget, with no null check on the
    /// reference.
    /// </summary>
    public void SetModuleName(String inputName) {
        moduleName.text = inputName;
        moduleName.gameObject.SetActive(true);
    }

    public void SetFaction(String inputText) {
        faction.SetValue(inputText);
        faction.gameObject.SetActive(true);
    }

    public void SetBattleRating(Int32 rating) {
        battleRating.SetValue(rating.ToString());
        battleRating.gameObject.SetActive(true);
    }

    public void SetGeneration(String inputText) {
        generation.SetValue(inputText);
        generation.gameObject.SetActive(true);
    }

    public void SetDescription(String inputName) {
        description.text = inputName;
        description.gameObject.SetActive(true);
    }

    /// <summary>
    /// The stat setters skip a null icon reference. Plain values are rounded to one decimal, so
    /// 12.345 shows as "12.3", and the text uses the current culture's number format.
    /// </summary>
    public void SetMass(Single inputMass) {
        if (mass != null) {
            mass.SetValueText(Math.Round(inputMass, 1).ToString());
            mass.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The input is a fraction shown as a percentage reduction, so 0.125 becomes "-12.5%".
    /// </summary>
    public void SetMassPercentBonus(Single inputMass) {
        if (mass != null) {
            mass.SetValueText("-" + Math.Round(inputMass * 100.0f, 1).ToString() + "%");
            mass.gameObject.SetActive(true);
        }
    }

    public void SetTracking(Single inputTracking) {
        if (tracking != null) {
            tracking.SetValueText(Math.Round(inputTracking, 1).ToString());
            tracking.gameObject.SetActive(true);
        }
    }

    public void SetCharges(Int32 inputCharges) {
        if (charges != null) {
            charges.SetValueText(inputCharges.ToString());
            charges.gameObject.SetActive(true);
        }
    }

    public void SetReload(Single inputReload) {
        if (reload != null) {
            reload.SetValueText(Math.Round(inputReload, 1).ToString());
            reload.gameObject.SetActive(true);
        }
    }

    public void SetDispersion(Single inputDispersion) {
        if (dispersion != null) {
            dispersion.SetValueText(Math.Round(inputDispersion, 1).ToString());
            dispersion.gameObject.SetActive(true);
        }
    }

    public void SetDps(Single inputDps) {
        if (dps != null) {
            dps.SetValueText(Math.Round(inputDps, 1).ToString());
            dps.gameObject.SetActive(true);
        }
    }

    public void SetSpeed(Single inputSpeed) {
        if (speed != null) {
            speed.SetValueText(Math.Round(inputSpeed, 1).ToString());
            speed.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The input is a fraction shown as a gain, so 0.2 becomes "+20%".
    /// </summary>
    public void SetSpeedPercentBonus(Single inputSpeed) {
        if (speed != null) {
            speed.SetValueText("+" + Math.Round(inputSpeed * 100.0f, 1).ToString() + "%");
            speed.gameObject.SetActive(true);
        }
    }

    public void SetAlphaStrike(Single inputAlphaStrike) {
        if (alphaStrike != null) {
            alphaStrike.SetValueText(Math.Round(inputAlphaStrike, 1).ToString());
            alphaStrike.gameObject.SetActive(true);
        }
    }

    public void SetTempOfFire(Single inputTempOfFire) {
        if (tempOfFire != null) {
            tempOfFire.SetValueText(Math.Round(inputTempOfFire, 1).ToString());
            tempOfFire.gameObject.SetActive(true);
        }
    }

    public void SetLocking(Single inputLocking) {
        if (locking != null) {
            locking.SetValueText(Math.Round(inputLocking, 1).ToString());
            locking.gameObject.SetActive(true);
        }
    }

    public void SetRange(Single inputRange) {
        if (range != null) {
            range.SetValueText(Math.Round(inputRange, 1).ToString());
            range.gameObject.SetActive(true);
        }
    }

    public void SetAgility(Single inputAgility) {
        if (agility != null) {
            agility.SetValueText(Math.Round(inputAgility, 1).ToString());
            agility.gameObject.SetActive(true);
        }
    }

    public void SetAgilityPercentBonus(Single inputAgility) {
        if (agility != null) {
            agility.SetValueText("+" + Math.Round(inputAgility * 100.0f, 1).ToString() + "%");
            agility.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unlike SetForsagePercentBonus, this takes the value as already in percent, so 12.34 shows as
    /// "12.3%".
    /// </summary>
    public void SetForsage(Single inputForsage) {
        if (forsage != null) {
            forsage.SetValueText(Math.Round(inputForsage, 1).ToString() + "%");
            forsage.gameObject.SetActive(true);
        }
    }

    public void SetForsagePercentBonus(Single inputForsage) {
        if (forsage != null) {
            forsage.SetValueText("+" + Math.Round(inputForsage * 100.0f, 1).ToString() + "%");
            forsage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shield, hull and angle round to whole numbers, so 149.6 shows as "150".
    /// </summary>
    public void SetShield(Single inputShield) {
        if (shield != null) {
            shield.SetValueText(Math.Round(inputShield, 0).ToString());
            shield.gameObject.SetActive(true);
        }
    }

    public void SetShieldBonus(Single inputShield) {
        if (shield != null) {
            shield.SetValueText("+" + Math.Round(inputShield, 0).ToString());
            shield.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The recharge bonus fraction is shown as a percentage gain, so 0.05 shows as "+5%".
    /// </summary>
    public void SetShieldRechargeBonus(Single inputShield) {
        if (shieldRecharge != null) {
            shieldRecharge.SetValueText("+" + Math.Round(inputShield * 100.0f, 1).ToString() + "%");
            shieldRecharge.gameObject.SetActive(true);
        }
    }

    public void SetHull(Single inputHull) {
        if (hull != null) {
            hull.SetValueText(Math.Round(inputHull, 0).ToString());
            hull.gameObject.SetActive(true);
        }
    }

    public void SetAngle(Single inputAngle) {
        if (angle != null) {
            angle.SetValueText(Math.Round(inputAngle, 0).ToString());
            angle.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the module set by the last Configure, or null after ResetInfo.
    /// </summary>
    public HttpModule GetCurrentHttpModule() {
        return m_currentHttpModule;
    }
}
