/*
 * Lists the modules that can go into one slot. Init clears the old buttons and sets a localized
 * title from the window type. It then adds one module button per module with the parameters
 * [module id, slot id] and runs an optional callback. A button press reopens HangarUIManager's
 * module window for that module and slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIModulesWindow : UIWindowOld2
{
    /// <summary>
    /// The enum names are used as they stand; the title keys they map to are set in InitProcess.
    /// </summary>
    public enum WindowType
    {
        ship,
        wepons,
        subsystems
    }

    public RectTransform moduleButtonsContainer;
    public Text windowLabel;

    public WindowType windowType { get; private set; }
    public bool sellButton { get; private set; }

    /// <summary>
    /// Tracks created buttons so RemoveAllButtons can destroy them before the next Init.
    /// </summary>
    private List<UIButton> moduleButtons = new List<UIButton>();

    public void Init(int moduleSlotId, HttpModule[] modulesInfo, WindowType wType, bool enableSellButton)
    {
        Debug.LogFormat("{0} {1} - {2}: init window, buttons count - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, modulesInfo.Length);

        // Clearing first stops buttons from an earlier call from piling up in the container.
        RemoveAllButtons();
        InitProcess(moduleSlotId, modulesInfo, wType, enableSellButton, null);
    }

    public void Init(int moduleSlotId, HttpModule[] modulesInfo, WindowType wType, bool enableSellButton, Action callback)
    {
        Debug.LogFormat("{0} {1} - {2}: init window, buttons count - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, modulesInfo.Length);

        RemoveAllButtons();
        InitProcess(moduleSlotId, modulesInfo, wType, enableSellButton, callback);
    }

    private void InitProcess(int moduleSlotId, HttpModule[] modulesInfo, WindowType wType, bool enableSellButton, Action callback)
    {
        windowType = wType;

        string key = string.Empty;
        // Each of the three values sets a key, so key is empty only for an undefined enum value.
        switch (windowType)
        {
            case WindowType.ship:
                key = "ships";
                break;
            case WindowType.wepons:
                key = "weapons";
                break;
            case WindowType.subsystems:
                key = "subsystems";
                break;
        }
        windowLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(key);

        // Kept so every button press passes the same sell or buy mode on to the module window.
        sellButton = enableSellButton;

        for (int i = 0; i < modulesInfo.Length; i++)
        {
            // Both parts are strings because UIButton carries string parameters. For example, slot
            // 3 is stored as "3" and parsed back to 3 in OnButtonPressed.
            string[] buttonParams = new string[2];
            buttonParams[0] = modulesInfo[i]._id.ToString();
            buttonParams[1] = moduleSlotId.ToString();

            Debug.LogFormat("{0} {1} - {2}: add new button, inputParams - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, buttonParams[0]);

            // The prefab is reloaded on each pass. Init runs before parenting, so the button's
            // label is set before it is placed.
            UIModuleButton currentButton = Instantiate(ResourceLoader.Instance.Load("ui/module-button", false)).GetComponent<UIModuleButton>();
            
            currentButton.Init(buttonParams, windowType, OnButtonPressed);
            currentButton.transform.SetParent(moduleButtonsContainer);
            currentButton.transform.localScale = new Vector3(1f, 1f, 1f);
            currentButton.gameObject.SetActive(true);

            moduleButtons.Add(currentButton);
        }

        // The callback runs synchronously, after every button has been created.
        callback?.Invoke();
    }

    public void RemoveAllButtons()
    {
        Debug.LogFormat("{0} {1} - {2}: remove all buttons, count - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, moduleButtons.Count);

        foreach (UIButton currentButton in moduleButtons)
        {
            Destroy(currentButton.gameObject);
        }

        // Destroy in Unity takes effect later in the frame, so old buttons may still be in the
        // hierarchy right after this call.
        moduleButtons = new List<UIButton>();
    }

    public void OnButtonPressed(string[] inputParams, WindowType wType)
    {
        // A non-numeric slot string would make int.Parse throw.
        HangarUIManager.Instance.OpenModuleWindow(inputParams[0], int.Parse(inputParams[1]), wType, sellButton);
    }
}
