/*
 * Error report form that opens on Start and captures a screenshot of the current frame while it
 * shows itself. Send posts the typed email and message, device and client info, the contents of
 * Logger.log and the screenshot through BackendManager. It then swaps the form for a result panel
 * that shows an OK control on success or a manual send option on failure. The manual path opens
 * the user's mail client with a localized subject and body.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIReportAnErrorForm : UIObject {
   
    [Space]
    public UIObject form;
    public UIObject result;

    public Text emailText;
    public Text messageText;
    public Text resultText;

    [Space]
    public GameObject manualSend;
    public GameObject ok;

    private Texture2D m_screenshot;
    /// <summary>
    /// Set on the first Send and never reset in this class, so each form instance sends its report
    /// at most once.
    /// </summary>
    private bool m_isSend = false;

    public void Start() {
        Open();
    }

    public void Open() {
        StartCoroutine(CaptureScreenshot());
        Show();
    }

    public void Close() {
        Show(0f, 0.2f, () => {
            form.Show(0f, 0.01f);
            result.Show(1f, 0.01f);
        });
    }

    public IEnumerator CaptureScreenshot() {
        // Waiting for the end of the frame lets ReadPixels read the fully rendered screen; Apply
        // then uploads the pixels to the texture.
        yield return new WaitForEndOfFrame();
        m_screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        m_screenshot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        m_screenshot.Apply();
    }

    public void Send() {
        if (m_isSend) return;
        m_isSend = true;

        form.Show(0f);
        result.Show();

        resultText.text = I2.Loc.LocalizationManager.GetTermTranslation("sending");

        SendEmailToSupport(emailText.text, messageText.text, m_screenshot, (success) => {
            if (success == true) {
                resultText.text = I2.Loc.LocalizationManager.GetTermTranslation("sended");
                ok.SetActive(true);
            } else {
                resultText.text = I2.Loc.LocalizationManager.GetTermTranslation("sending-error");
                manualSend.SetActive(true);
            }
        });
    }

    public void Quit() {
        UIGlobalScreenFade.FadeTo(1f, 1f, () => {
            ApplicationManager.Instance.Quit();
        });
    }

    public void SendEmailToSupport(string email, string message, Texture2D screenshot, System.Action<bool> callback) {
        Debug.LogFormat("{0} {1} - {2}: Send error report", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, this.name);

        string subject = I2.Loc.LocalizationManager.GetTermTranslation("problems-with-the-launch-of-star-combat");
        // The user's text comes first, followed by device model, graphics, CPU, memory, OS and
        // Application.version, so support sees the hardware alongside the message.
        string body = "USER MESSAGE\n\n" + message  + "\n\n" +
                        "SYSTEM INFO\n" +
                        "========\n" +
                        "Model: " + SystemInfo.deviceModel + "\n" +
                        "Graphics device name: " + SystemInfo.graphicsDeviceName + "\n" +
                        "Graphics memory size: " + SystemInfo.graphicsMemorySize + "\n" +
                        "Processor type: " + SystemInfo.processorType + "\n" +
                        "Processors count: " + SystemInfo.processorCount + "\n" +
                        "Processor frequency: " + SystemInfo.processorFrequency + "\n" +
                        "System memory size: " + SystemInfo.systemMemorySize + "\n" +
                        "OS: " + SystemInfo.operatingSystem + "\n" +
                        "Client version: " + Application.version + "\n" +
                        "========";
        string log = Logger.log.ToString();

        BackendManager.SendEmail(email, subject, body, log, screenshot, (success) => {
            // The screenshot texture is destroyed as soon as the backend answers, whatever the
            // result.
            Destroy(screenshot);
            if(callback != null) callback(success);
        });
    }

    public void SendEmailToSupport() {
        Show(0f);
        string email = "support@studio.example";
        string subject = MyEscapeURL(I2.Loc.LocalizationManager.GetTermTranslation("problems-with-the-launch-of-star-combat"));
        string body = MyEscapeURL(I2.Loc.LocalizationManager.GetTermTranslation("problems-with-the-launch-of-star-combat-body"));
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    private string MyEscapeURL(string url) {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
