/*
 * A module button whose label is a localized module name looked up by the id in its first
 * parameter, or the localized "empty" term.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIModuleButton : UIButton
{
    public Text text;

    public override void Init(string[] inputButtonParams, UIModulesWindow.WindowType wType, Action<string[], UIModulesWindow.WindowType> inputCallback)
    {
        base.Init(inputButtonParams, wType, inputCallback);

        string emptyKey = "empty";

        // The literal "empty" means no module, so no backend lookup is made for it.
        if (inputButtonParams[0] != emptyKey)
        {
            HttpModule module = BackendManager.GetModule(inputButtonParams[0]);
            text.text = Utilities.ItemNameToLocalizedName(module.name);
        }
        else
        {
            text.text = I2.Loc.LocalizationManager.GetTermTranslation(emptyKey);
        }
    }
}
