/*
 * Builds one action button per weapon slot and per subsystem slot of a ship set, using a template
 * loaded through ResourceLoader, and labels each button with the module's localized name and
 * resale price. Init clears the previous buttons before it starts the build. The build runs as a
 * coroutine that adds one button per frame into m_buttons: weapons first, then a label, then
 * subsystems. RemoveButtons stops that coroutine before it destroys the buttons, so a rebuild
 * never mixes old and new buttons.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class UIModulesMenu : UIWidget {

    /// <summary>
    /// Starts as an empty array rather than null, so RemoveButtons can run before any build has
    /// happened.
    /// </summary>
    protected UIModuleActionButton[] m_buttons = new UIModuleActionButton[0];

    [Space]
    [Header("UI settings")]
    public Transform subsystemLabel;

    private System.Action<UIModuleActionButton.ButtonType, string> m_buttonsActionExtendedCallback;

    public void Init(HttpShipset shipSetInfo, System.Action<UIModuleActionButton.ButtonType, System.Collections.Hashtable>callback) {
        // The old buttons and any unfinished build are cleared first, and the new build then
        // refills m_buttons from scratch.
        RemoveButtons();

        CreateButtons(shipSetInfo, callback);
    }

    public void CreateButtons(HttpShipset shipSetInfo, System.Action<UIModuleActionButton.ButtonType, System.Collections.Hashtable> callback) {
        StartCoroutine(CreateButtonsProcess(shipSetInfo, callback));
    }

    public IEnumerator CreateButtonsProcess(HttpShipset shipSetInfo, System.Action<UIModuleActionButton.ButtonType, Hashtable> callback) {
        GameObject buttonTemplate = ResourceLoader.Instance.Load("ui/action-button", false);

        // Weapons take indexes 0 to W-1 and subsystems take W onward. With 2 weapons and 3
        // subsystems the array has 5 slots, and each slot stays null until its frame comes.
        m_buttons = new UIModuleActionButton[shipSetInfo.weapons.Length + shipSetInfo.subsystems.Length];

        for (int i = 0; i < shipSetInfo.weapons.Length; i++) {
            string moduleName = string.Empty;
            string modulePrice = "0";

            HttpModule module = BackendManager.GetModule(shipSetInfo.weapons[i]);

            // A weapon slot whose module has either empty placeholder name gets the localized
            // "empty" label and keeps the price "0".
            if (BackendManager.GetModule(shipSetInfo.weapons[i]).name != "empty-weapon" 
                && BackendManager.GetModule(shipSetInfo.weapons[i]).name != "empty-subsystem") {
                // The shown price is the module price minus the sell-tax share; a price of 200
                // with sellTax 0.5 shows "100".
                modulePrice = (module.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString();
                moduleName = Utilities.ItemNameToLocalizedName(module.name);
            } else {
                moduleName = LocalizationManager.GetTermTranslation("empty");
            }

            // The description has two lines: the mounting point numbered from 1, then the price.
            m_buttons[i] = CreateButton(transform, buttonTemplate, moduleName,
                            $"{LocalizationManager.GetTermTranslation("weapon-mounting-point")}: {i + 1}\n{LocalizationManager.GetTermTranslation("price")}: {modulePrice}",
                            module._id, callback);

            m_buttons[i].type = UIModuleActionButton.ButtonType.weapon;
            // The slot param is the zero-based position in the weapons list, while the visible
            // label uses i + 1.
            m_buttons[i].AddParams("slot", i.ToString());

            // Each button is left inactive, and the yield spreads creation over frames, one button
            // per frame.
            m_buttons[i].gameObject.SetActive(false);
            yield return null;
        }

        // The weapon buttons are already parented here and SetParent appends, so moving the label
        // to the end places it after the weapons. The subsystem buttons created next land after
        // the label.
        subsystemLabel.SetAsLastSibling();
        subsystemLabel.gameObject.SetActive(true);

        for (int i = shipSetInfo.weapons.Length; i < shipSetInfo.weapons.Length + shipSetInfo.subsystems.Length; i++) {
            // idx maps the array index back into the subsystems list. With 2 weapons, array index
            // 3 is subsystem 1: its slot param is "1" and its label shows mounting point 2.
            int idx = i - shipSetInfo.weapons.Length;
            string moduleName = string.Empty;
            string modulePrice = "0";

            HttpModule module = BackendManager.GetModule(shipSetInfo.subsystems[idx]);

            if (module.name != "empty-subsystem") {
                modulePrice = (module.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString();
                moduleName = Utilities.ItemNameToLocalizedName(module.name);
            } else {
                moduleName = LocalizationManager.GetTermTranslation("empty");
            }

            m_buttons[i] = CreateButton(transform, buttonTemplate, moduleName,
                            $"{LocalizationManager.GetTermTranslation("subsystem-mounting-point")}: {idx + 1}\n{LocalizationManager.GetTermTranslation("price")}: {modulePrice}",
                            module._id, callback);

            m_buttons[i].type = UIModuleActionButton.ButtonType.subsystem;
            m_buttons[i].AddParams("slot", idx.ToString());

            m_buttons[i].gameObject.SetActive(false);
            yield return null;
        }
    }

    public UIModuleActionButton CreateButton(Sprite icon, Transform parent, GameObject template, 
        string moduleName, string moduleDescription, string buttonParams, 
        System.Action<UIModuleActionButton.ButtonType, Hashtable> callback) {
        UIModuleActionButton button = CreateButton(parent, template, moduleName, moduleDescription, buttonParams, callback);

        button.SetIcon(icon);

        return button;
    }

    public UIModuleActionButton CreateButton(Transform parent, GameObject template, 
        string moduleName, string moduleDescription, string buttonParams,  
        System.Action<UIModuleActionButton.ButtonType, Hashtable> callback) {

        UIModuleActionButton uiModuleActionButton = Instantiate(template).GetComponent<UIModuleActionButton>();
        uiModuleActionButton.transform.SetParent(parent);
        // SetParent keeps the world transform, so the local scale is reset to 1 to cancel any
        // scaling the parent would otherwise apply.
        uiModuleActionButton.transform.localScale = new Vector3(1f, 1f, 1f);
        uiModuleActionButton.SetExtendedCallback(callback);
        uiModuleActionButton.SetParams(buttonParams);
        uiModuleActionButton.SetText(moduleName);
        uiModuleActionButton.SetDescription(moduleDescription);
        uiModuleActionButton.LockButton(false);

        return uiModuleActionButton;
    }

    /// <summary>
    /// Null entries are skipped. This covers slots that the frame-by-frame creation has not filled
    /// yet; that creation is stopped first, so it adds no button to the next list.
    /// </summary>
    public virtual void RemoveButtons() {
        StopAllCoroutines();
        foreach (UIModuleActionButton button in m_buttons) {
            if (button != null) {
                Destroy(button.gameObject);
            }
        }

        // The label is hidden again, so it only reappears once a build reaches the subsystems.
        if (subsystemLabel != null) subsystemLabel.gameObject.SetActive(false);
    }
}
