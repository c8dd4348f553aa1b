/*
 * Keeps one static privacy-policy dialog. Only the first instance runs the base Awake and becomes
 * the target of the static GlobalPrivacyPolicyNotify and Hide calls. That instance clears the
 * reference when it is destroyed.
 */
using System;
using UnityEngine;

public class UIPrivacyPolicyWindow : UIDialogWindow
{
    private static UIPrivacyPolicyWindow m_instance;

    public override void Awake()
    {
        // A later instance skips base.Awake entirely, so the base dialog setup runs for the first
        // instance only.
        if (m_instance == null)
        {
            base.Awake();

            m_instance = this;
        }
    }

    public void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    public static void GlobalPrivacyPolicyNotify(Action callback)
    {
        // Throws when no instance has woken yet, instead of silently not showing the dialog.
        if (m_instance == null)
            throw new Exception("Instance is null");
        m_instance.PrivacyPolicyNotifyFull(callback);
    }

    public static void Hide()
    {
        m_instance.OnCloseButton();
    }
}
