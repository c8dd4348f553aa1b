using System;
using UnityEngine;
using I2.Loc;

/// <summary>
/// Глобальное диалоговое окно.
/// </summary>
public class UIGlobalDialogWindow : UIDialogWindow {
    /// <summary>
    /// Singleton.
    /// </summary>
    private static UIGlobalDialogWindow m_instance;

    /// <summary>
    /// При старте скрипта.
    /// </summary>
    public override void Awake() {
        // Only the first instance runs base setup and becomes the shared dialog; later copies are
        // left uninitialised.
        if (m_instance == null) {
            base.Awake();
            m_instance = this;
        }
    }

    public void OnDestroy() {
        if (m_instance == this)
            m_instance = null;
    }

    /// <summary>
    /// Показывает сообщение.
    /// </summary>
    /// <param name="label">Заголовок.</param>
    /// <param name="content">Текст сообщения.</param>
    /// <param name="buttonLabel">Текст на кнопке.</param>
    /// <param name="callback">При закрытии</param>
    public static void GlobalNotify(string label, string content, string buttonLabel, Action callback) {
        // The static helpers throw when no dialog exists in the scene, rather than dropping the
        // message.
        if (m_instance == null)
            throw new Exception("Instance is null");

        m_instance.Notify(label, content, buttonLabel, callback);
    }

    /// <summary>
    /// Показывает сообщения для подтверждения.
    /// </summary>
    /// <param name="label">Заголовок.</param>
    /// <param name="content">Текст сообщения.</param>
    /// <param name="closeButtonLabel">Текст отмены.</param>
    /// <param name="actionButtonLabel">Текст подтверждения.</param>
    /// <param name="close">При закрытии</param>
    /// <param name="complete">При подтверждении</param>
    public static void GlobalDialog(string label, string content, string closeButtonLabel, string actionButtonLabel, Action close, Action complete) {
        if (m_instance == null)
            throw new Exception("Instance is null");

        m_instance.Dialog(label, content, closeButtonLabel, actionButtonLabel, close, complete);
    }

    /// <summary>
    /// Показывает сообщение.
    /// </summary>
    /// <param name="label">Заголовок.</param>
    /// <param name="content">Текст сообщения.</param>
    /// <param name="buttonLabel">Текст на кнопке.</param>
    /// <param name="callback">При закрытии</param>
    public static void GlobalPrivacyPolicyNotify(string label, string content, string buttonLabel, Action callback) {
        if (m_instance == null)
            throw new Exception("Instance is null");

        m_instance.PrivacyPolicyNotify(label, content, buttonLabel, callback);
    }

    /// <summary>
    /// Скрывает окно.
    /// </summary>
    public static void Hide() {
        // Hiding goes through the close button, so the close callback of the current dialog runs;
        // no null check is made here.
        m_instance.OnCloseButton();
    }
}
