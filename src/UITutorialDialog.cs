/*
 * Keeps one static instance and offers static calls that show a tutorial message only while its
 * PlayerPrefs key reads "false", which is also the default when the key is absent. If the toggle
 * is on when the message completes, the key is overwritten with an empty string. The key then no
 * longer equals "false", so that tutorial is skipped from then on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITutorialDialog : UIDialogWindow
{
    public Toggle toggle;

    private static UITutorialDialog m_instance;

    #region Методы MonoBehaviour

    public override void Awake()
    {
        // A second instance skips base.Awake and leaves the first as the registered one.
        if (m_instance == null)
        {
            base.Awake();
            m_instance = this;
        }
    }

    public void OnDestroy()
    {
        // Only the registered instance clears the reference, so destroying an extra copy does not
        // unregister the live one.
        if (m_instance == this) m_instance = null;
    }

    #endregion


    public static void GlobalNotify(string tutorialKey, string label, string content, string buttonLabel, Action callback)
    {
        if (PlayerPrefs.GetString(tutorialKey, "false") == "false")
        {
            if (m_instance == null)
                throw new Exception("Instance is null");
            m_instance.toggle.isOn = false;
            m_instance.Notify(label, content, buttonLabel, () =>
            {
                if (m_instance.toggle.isOn)
                    PlayerPrefs.SetString(tutorialKey, string.Empty);
                if (callback != null)
                    callback();
            });
        }
    }

    public static void GlobalDialog(string tutorialKey, string label, string content, string closeButtonLabel, string actionButtonLabel, Action close, Action complete)
    {
        if (m_instance == null)
            throw new Exception("Instance is null");
        // Here the missing-instance check and the toggle reset run before the key check, so they
        // happen even when the key suppresses the dialog.
        m_instance.toggle.isOn = false;
        if (PlayerPrefs.GetString(tutorialKey, "false") == "false")
        {
            if (m_instance == null)
                throw new Exception("Instance is null");
            m_instance.Dialog(label, content, closeButtonLabel, actionButtonLabel, close, () =>
            {
                // Only the complete path saves the choice. Close is passed through unchanged, so
                // dismissing the dialog keeps the tutorial active.
                if (m_instance.toggle.isOn)
                    PlayerPrefs.SetString(tutorialKey, string.Empty);
                if (complete != null)
                    complete();
            });
        }
    }

    public static void Hide()
    {
        // With no registered instance, this dereferences null and throws.
        m_instance.OnCloseButton();
    }
}
