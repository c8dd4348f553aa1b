/*
 * Detail window for one module in a slot. Init stores the slot, module and window type, and fills
 * the description with the localized text and the module's ToString output. The stored values are
 * then used by the buy and sell handlers.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIModuleWindow : UIWindowOld2
{
    public Text shipDescription;
    public UIButton sellButton;
    public UIButton buyButton;

    public HttpModule currentHttpModule { get; private set; }
    public int currentModuleSlotId { get; private set; }
    public UIModulesWindow.WindowType windowType { get; private set; }

    public void Init(int moduleSlotId, HttpModule moduleInfo, UIModulesWindow.WindowType wType, bool enableSellButton)
    {
        Debug.LogFormat("{0} {1} - {2}: init window, module name - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, moduleInfo.name);

        currentModuleSlotId = moduleSlotId;
        currentHttpModule = moduleInfo;
        windowType = wType;

        // The two buttons are set opposite: when selling is enabled buying is disabled, and the
        // other way round.
        sellButton.EnableButton(enableSellButton);
        buyButton.EnableButton(!enableSellButton);

        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.AppendLine(Utilities.ItemNameToLocalizedDescription(moduleInfo.name));
        stringBuilder.AppendLine();
        stringBuilder.AppendLine(moduleInfo.ToString());

        shipDescription.text = stringBuilder.ToString();
    }

    public void OnBuyModuleButtonPressed()
    {
        // The purchase applies to the user's current ship set. On completion, this window and the
        // modules list window are both closed.
        HangarUIManager.Instance.BuyModule(currentModuleSlotId, currentHttpModule, windowType, UserManager.Instance.userInfo.currentShipSetId, () => 
        {
            Close();
            HangarUIManager.Instance.CloseModulesWindow();
        });
    }

    public void OnSellModuleButtonPressed()
    {
        // After a sale only this window closes; the modules list stays open.
        HangarUIManager.Instance.SellModule(currentModuleSlotId, currentHttpModule, windowType, () =>
        {
            Close();
        });
    }
}
