/*
 * Outfitting screen that holds a ship widget and a modules menu; its button handler only writes
 * the pressed button's type and params to the Unity log.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOutfittingScreen : UIMenuController {

    [Space]
    [Header("Prefabs and references")]
    public UIShipInfoOld shipWidgetExtended;
    public UIModulesMenu modulesMenu;

    public void SetInfo(HttpShipset shipSet, SpaceShipFighter shipFighter) {
    }

    public void OnButtonPressed(UIModuleActionButton.ButtonType buttonType, string buttonParams) {
        Debug.Log($"type {buttonType} params {buttonParams}");
    }
}
