/*
 * Keeps the parameter strings and window type a button was set up with, and passes both to its
 * callback when pressed. Init must run before PressButton, because the press reads the stored
 * parameters and invokes the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIButton : MonoBehaviour
{
    public string[] buttonParams;
    public Button button;

    public Action<string[], UIModulesWindow.WindowType> callback;
    public UIModulesWindow.WindowType windowType;

    public virtual void Init(string[] inputButtonParams, UIModulesWindow.WindowType wType, Action<string[], UIModulesWindow.WindowType> inputCallback)
    {
        Debug.LogFormat("{0} {1} - {2}: init button, buttonParams - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputButtonParams.Length);

        buttonParams = inputButtonParams;
        callback = inputCallback;
        windowType = wType;
    }

    public void EnableButton(bool enable)
    {
        button.interactable = enable;
    }

    public virtual void PressButton()
    {
        // Element 0 is read only for the log, so an empty parameter array throws here before the
        // callback runs.
        Debug.LogFormat("{0} {1} - {2}: button pressed, buttonParams - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, buttonParams[0]);
        callback(buttonParams, windowType);
    }
}
