/*
 * Info window that shows a message through its dynamic label and then opens itself. One instance
 * is reachable through the static Instance property.
 */
using System;
using UnityEngine;

public class UIInfoWindow : UIWindowOld2
{
    public UIDynamicDescriptionLoader uIDynamicDescriptionLoader;

    public static UIInfoWindow Instance { get; private set; }

    public bool ready { get; private set; }

    public void Awake()
    {
        // Only the first instance becomes Instance; later ones are not replaced into it.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void OnDestroy()
    {
        // Instance is cleared only by the object that holds it, so destroying a second copy leaves
        // the first reachable.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Init(string message)
    {
        Debug.LogFormat("{0} {1} - {2}: init window, message - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, message);

        uIDynamicDescriptionLoader.SetValue(message);
        Open();
    }
}
