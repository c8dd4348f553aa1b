using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIDialogWindow : UIWindow {
    /// <summary>
    /// Close and action callbacks stay set until replaced; Notify leaves closeCallback unchanged,
    /// though its close button is hidden.
    /// </summary>
    private System.Action completeCallback;
    private System.Action closeCallback;
    /// <summary>
    /// Кнопка подтверждение, отмены.
    /// </summary>
    public Text labelText, contentText, actionButtonText, closeButtonText;
    public GameObject actionButton, closeButton, privacyButton;

    /// <summary>
    /// Просто сообщения.
    /// </summary>
    /// <param name="label">Заголовок.</param>
    /// <param name="content">Текст сообщения.</param>
    /// <param name="buttonLabel">Текст на кнопке.</param>
    /// <param name="callback">При закрытии.</param>
    public void Notify(string label, string content, string buttonLabel, System.Action callback) {
        if (labelText != null)
            labelText.text = label;
        if (contentText != null)
            contentText.text = content;
        if (closeButton != null)
            closeButton.SetActive(false);
        if (privacyButton != null)
            privacyButton.gameObject.SetActive(false);
        if (actionButtonText != null)
            actionButtonText.text = buttonLabel;

        completeCallback = callback;

        Show(1, 0.2f);
    }

    /// <summary>
    /// Сообщения для подтверждения.
    /// </summary>
    /// <param name="label">Заголовок.</param>
    /// <param name="content">Текст сообщения.</param>
    /// <param name="closeButtonLabel">Текст отмены.</param>
    /// <param name="actionButtonLabel">Текст подтверждения.</param>
    /// <param name="close">При закрытии</param>
    /// <param name="complete">При подтверждении</param>
    public void Dialog(string label, string content, string closeButtonLabel, string actionButtonLabel, System.Action close, System.Action complete) {
        if (labelText != null)
            labelText.text = label;
        if (contentText != null)
            contentText.text = content;
        if (closeButtonText != null)
            closeButtonText.text = closeButtonLabel;
        if (closeButton != null) {
            // The cancel button is moved to the first sibling so it is laid out before the action
            // button.
            closeButton.transform.SetAsFirstSibling();
            closeCallback = close;
            closeButton.SetActive(true);
        }
        if (privacyButton != null)
            privacyButton.gameObject.SetActive(false);
        if (actionButtonText != null)
            actionButtonText.text = actionButtonLabel;

        completeCallback = complete;

        Show(1, 0.2f);
    }

    /// <summary>
    /// Просто сообщения.
    /// </summary>
    /// <param name="label">Заголовок.</param>
    /// <param name="content">Текст сообщения.</param>
    /// <param name="buttonLabel">Текст на кнопке.</param>
    /// <param name="callback">При закрытии.</param>
    public void PrivacyPolicyNotify(string label, string content, string buttonLabel, System.Action callback) {
        if (labelText != null)
            labelText.text = label;
        if (contentText != null)
            contentText.text = content;
        if (closeButton != null)
            closeButton.SetActive(false);
        if (privacyButton != null)
            privacyButton.gameObject.SetActive(true);
        if (actionButtonText != null)
            actionButtonText.text = buttonLabel;

        completeCallback = callback;

        Show(1, 0.2f);
    }

    /// <summary>
    /// Просто сообщения.
    /// </summary>
    /// <param name="callback">При закрытии.</param>
    public void PrivacyPolicyNotifyFull(System.Action callback) {
        // Only title and button text are set; content and button visibility stay as the previous
        // call left them.
        if (labelText != null)
            labelText.text = LocalizationManager.GetTermTranslation("privacypolicy").ToUpper();
        if (actionButtonText != null)
            actionButtonText.text = LocalizationManager.GetTermTranslation("i-agree").ToUpper();

        completeCallback = callback;

        Show(1, 0.2f);
    }

    /// <summary>
    /// Обработка события, когда нажимаем на кнопку закрыть.
    /// </summary>
    public void OnCloseButton() {
        // Callbacks run only after the fade-out completes, so a callback may open the dialog
        // again.
        Show(0, 0.2f, () => {
            if (closeCallback != null)
                closeCallback();
        });
    }

    /// <summary>
    /// Обработка события, когда нажимаем на кнопку подтверждения.
    /// </summary>
    public void OnActionButton() {
        Show(0, 0.2f, () => {
            if (completeCallback != null)
                completeCallback();
        });
    }

    public void ShowPrivacyPolice() {
        Application.OpenURL(UISettings.PRIVACY_POLICY_URL);
    }
}
