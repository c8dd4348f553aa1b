/*
 * Drives one notification overlay made of a background, a loader icon, a message icon, the message
 * text and two buttons. Each part is shown or hidden with its own delay, so a notification
 * animates in stages. The first instance to wake becomes the static Instance. The block flag makes
 * nearly every show, hide and text call return early. ShowError and both ShowNotification
 * overloads set the flag after building their dialog, and their button handlers clear it before
 * hiding, so later calls cannot replace a modal message until it is dismissed. The Configure
 * methods ignore the flag.
 */
using System.Collections;
using UnityEngine;

public class UINotification : MonoBehaviour {

    public UIElement background;
    public UIElement loaderIcon;
    public UIElement messageIcon;

    public UIText message;

    public UIActionButton positioveButtom;
    public UIActionButton negativeButtom;

    public bool block = false;

    public static UINotification Instance { get; private set; }

    public void Awake() {
        // A second instance leaves Instance unchanged, so the first one to wake keeps serving
        // static callers.
        if (Instance == null) Instance = this;
    }

    public void OnDestroy() {
        // Only the registered instance clears the reference, so destroying a duplicate does not
        // drop the live one.
        if (Instance == this) Instance = null;
    }

    public void ShowBackground() {
        ShowBackground(0f);
    }

    public void ShowBackground(float delay) {
        if (block) return;

        if (background != null) background.Show(delay);
    }

    public void HideBackground() {
        HideBackground(0f, null);
    }

    public void HideBackground(float delay, System.Action callback) {
        if (block) return;

        if (background != null) background.Hide(delay, callback);
    }

    public void ShowLoaderIcon() {
        ShowLoaderIcon(0f);
    }

    public void ShowLoaderIcon(float delay) {
        if (block) return;

        loaderIcon.Show(delay);
    }

    public void HideLoaderIcon() {
        HideLoaderIcon(0f);
    }

    public void HideLoaderIcon(float delay) {
        if (block) return;

        loaderIcon.Hide(delay);
    }

    public void ShowMessageIcon() {
        ShowMessageIcon(0f);
    }

    public void ShowMessageIcon(float delay) {
        if (block) return;

        messageIcon.Show(delay);
    }

    public void HideMessageIcon() {
        HideMessageIcon(0f);
    }

    public void HideMessageIcon(float delay) {
        if (block) return;

        messageIcon.Hide(delay);
    }

    public void ShowPositioveButton() {
        ShowPositioveButton(0f);
    }

    public void ShowPositioveButton(float delay) {
        if (block) return;

        positioveButtom.Show(delay);
    }

    public void HidePositiveButton() {
        HidePositiveButton(0f);
    }

    public void HidePositiveButton(float delay) {
        if (block) return;

        positioveButtom.Hide(delay);
    }

    public void ConfigurePosetiveButton(string displayName, bool playAnimation, string inputParams, System.Action<Hashtable> actionCallback) {
        positioveButtom.SetText(displayName);
        positioveButtom.SetPlayAnimation(playAnimation);
        positioveButtom.SetParams(inputParams);
        positioveButtom.SetCallback(actionCallback);
    }

    public void ShowNegativeButton() {
        ShowNegativeButton(0f);
    }

    public void ShowNegativeButton(float delay) {
        if (block) return;

        negativeButtom.Show(delay);
    }

    public void HideNegativeButton() {
        HideNegativeButton(0f);
    }

    public void HideNegativeButton(float delay) {
        if (block) return;

        negativeButtom.Hide(delay);
    }

    public void ConfigureNegativeButton(string displayName, bool playAnimation, string inputParams, System.Action<Hashtable> actionCallback) {
        negativeButtom.SetText(displayName);
        negativeButtom.SetPlayAnimation(playAnimation);
        negativeButtom.SetParams(inputParams);
        negativeButtom.SetCallback(actionCallback);
    }

    public void ShowNotificationMessage() {
        ShowNotificationMessage(0f);
    }

    public void ShowNotificationMessage(float delay) {
        ShowNotificationMessage(delay, null);
    }

    public void ShowNotificationMessage(float delay, System.Action callback) {
        if (block) return;

        message.Show(delay, callback);
    }

    public void HideNotificationMessage() {
        HideNotificationMessage(0f);
    }

    public void HideNotificationMessage(float delay) {
        if (block) return;

        message.Hide(delay);
    }

    public void SetNotificationMessage(string inputMessage) {
        if (block) return;

        message.SetText(inputMessage);
    }

    public void ChangeNotificationMessage(string inputMessage) {
        ChangeNotificationMessage(0f, inputMessage);
    }

    public void ChangeNotificationMessage(float delay, string inputMessage) {
        ChangeNotificationMessage(delay, inputMessage, null);
    }

    public void ChangeNotificationMessage(float delay, string inputMessage, System.Action callback) {
        // The callback still runs while blocked, so any sequence chained on the text change keeps
        // going.
        if (block) {
            if (callback != null) callback();
            return;
        }

        message.ChangeText(delay, inputMessage, callback);
    }


    /// <summary>
    /// Show loader with background and message. No way to stop process when loader is showed.
    /// </summary>
    public void ShowLoaderNotification(string inputMessage, System.Action callback) {
        if (block) {
            callback();
            return;
        }

        positioveButtom.gameObject.SetActive(true);
        negativeButtom.gameObject.SetActive(true);

        // The background and loader start together at 0.2 s and the message at 0.4 s. The callback
        // is handed to the message's Show, and the message icon is hidden at once.
        ShowBackground(0.2f);
        ShowLoaderIcon(0.2f);
        SetNotificationMessage(inputMessage);
        ShowNotificationMessage(0.4f, callback);

        HideMessageIcon();
    }

    /// <summary>
    /// Show message with background and message icon. Message can be actioned by pressing the buttons.
    /// If exist only Positive button, then will show background and one Positive button. 
    /// If exist only negative button, then will show background and one Negative button. 
    /// If exist both buttons, then will show background form and two buttons.
    /// If not exist at least one button, than will show background with no buttons.
    /// </summary>
    public void ShowFullNotification(string inputMessage, 
        string positiveButtonName, string positiveButtonParams, System.Action<Hashtable> positiveCallback, 
        string negativeButtonName, string negativeButtonParams, System.Action<Hashtable> negativeCallback) {

        if (block) return;

        positioveButtom.gameObject.SetActive(true);
        negativeButtom.gameObject.SetActive(true);

        // The stages are: background now, message icon at 0.25 s, text at 0.5 s, positive button
        // at 0.75 s and negative button at 1 s.
        ShowBackground();
        ShowMessageIcon(0.25f);
        ChangeNotificationMessage(0.5f, inputMessage);

        // A button appears only if its callback is non-null; a name alone does not show it. A
        // missing callback deactivates that button's object.
        if (positiveCallback != null) {
            positioveButtom.gameObject.SetActive(true);
            ConfigurePosetiveButton(positiveButtonName, false, positiveButtonParams, positiveCallback);
            ShowPositioveButton(0.75f);
        } else {
            positioveButtom.gameObject.SetActive(false);
        }

        if (negativeCallback != null) {
            negativeButtom.gameObject.SetActive(true);
            // Unlike the positive button, the negative one is configured with playAnimation set to
            // true.
            ConfigureNegativeButton(negativeButtonName, true, negativeButtonParams, negativeCallback);
            ShowNegativeButton(1f);
        } else {
            negativeButtom.gameObject.SetActive(false);
        }

        HideLoaderIcon();
    }

    /// <summary>
    /// Hide all buttons if exist and show loader icon and loader message.
    /// </summary>
    public void SwitchToProcess(float delay, string processMessage) {
        if (block) return;

        // Checking block here keeps the null callback away from the blocked branch of the overload
        // below, which invokes its callback without a null check.
        SwitchToProcess(delay, processMessage, null);
    }

    /// <summary>
    /// Hide all buttons if exist and show loader icon and loader message.
    /// </summary>
    public void SwitchToProcess(float delay, string processMessage, System.Action callback) {
        if (block) {
            callback();
            return;
        }

        ShowBackground();
        HideMessageIcon(delay);
        HidePositiveButton(delay);
        HideNegativeButton(delay);
        // The buttons and message icon go out at delay, the text changes at delay + 0.7 s and the
        // loader appears at delay + 0.8 s. With delay 0.5 these are 1.2 s and 1.3 s. The callback
        // passes through to the text change.
        ShowLoaderIcon(delay + 0.8f);
        ChangeNotificationMessage(delay + 0.7f, processMessage, callback);        
    }

    /// <summary>
    /// Hide background, loader icon, message icon, message text and remove buttons if exist.
    /// </summary>
    public void Hide() {
        if (block) return;

        // The background hides last, at 0.8 s. Only its completion callback deactivates both
        // button objects, after their own hides have started at 0.1 s and 0.2 s.
        HideBackground(0.8f, () => {
            positioveButtom.gameObject.SetActive(false);
            negativeButtom.gameObject.SetActive(false);
        });
        HideLoaderIcon();
        HideMessageIcon();
        HideNotificationMessage();
        HidePositiveButton(0.1f);
        HideNegativeButton(0.2f);
    }

    /// <summary>
    /// Hide background, loader icon, message icon, message text and remove buttons if exist.
    /// </summary>
    public void Hide(float delay) {
        if (block) return;

        // Uses the same staging as Hide(), shifted by delay; with delay 1 the background starts
        // hiding at 1.8 s.
        HideBackground(delay + 0.8f, () => {
            positioveButtom.gameObject.SetActive(false);
            negativeButtom.gameObject.SetActive(false);
        });
        HideLoaderIcon(delay);
        HideMessageIcon(delay);
        HideNotificationMessage(delay);
        HidePositiveButton(delay + 0.1f);
        HideNegativeButton(delay + 0.2f);
    }

    /// <summary>
    /// Show given error message and exit button only.
    /// </summary>
    public void ShowError(string inputMessage) {
        // Waits 0.5 s before building the dialog. Inside, the elements are driven directly instead
        // of through the wrappers, so they run even if block is already set. HideLoaderIcon is the
        // exception and still goes through the check.
        Corousync.Wait(0.5f, () => {
            positioveButtom.gameObject.SetActive(true);
            negativeButtom.gameObject.SetActive(false);

            messageIcon.Show(0.25f);
            message.ChangeText(0.75f, inputMessage, null);

            positioveButtom.gameObject.SetActive(true);
            ConfigurePosetiveButton(I2.Loc.LocalizationManager.GetTermTranslation("exit"), false, string.Empty, (buttonParams) => {
                // block must be cleared before Hide, because Hide returns at once while blocked.
                Instance.block = false;
                Instance.Hide();

                // The application quits only after the fade to black completes.
                SceneFadeInOut.Instance.FadeTo(Color.black, () => {
                    ApplicationManager.Instance.Quit();
                });
            });
            positioveButtom.Show(0.75f);

            HideLoaderIcon();

            // Set last so that the HideLoaderIcon call above still runs. From here on, every
            // wrapper call is ignored until the exit button is pressed.
            Instance.block = true;
        });
    }

    /// <summary>
    /// Show given notification message and ok button only.
    /// </summary>
    public void ShowNotification(string inputMessage) {
        Corousync.Wait(0.5f, () => {
            positioveButtom.gameObject.SetActive(true);
            negativeButtom.gameObject.SetActive(false);

            messageIcon.Show(0.25f);
            message.ChangeText(0.75f, inputMessage, null);

            positioveButtom.gameObject.SetActive(true);
            ConfigurePosetiveButton(I2.Loc.LocalizationManager.GetTermTranslation("ok"), false, string.Empty, (buttonParams) => {
                Instance.block = false;
                Instance.Hide();

                // After dismissal the main menu is told that the ships back button was pressed,
                // with null params.
                UIMainMenuController.Instance.OnShipsBackButtonPressed(null);
            });
            positioveButtom.Show(0.75f);

            HideLoaderIcon();

            Instance.block = true;
        });
    }

    /// <summary>
    /// Show given notification message and ok button only.
    /// </summary>
    public void ShowNotification(string inputMessage, System.Action callback) {
        Corousync.Wait(0.5f, () => {
            positioveButtom.gameObject.SetActive(true);
            negativeButtom.gameObject.SetActive(false);

            messageIcon.Show(0.25f);
            message.ChangeText(0.75f, inputMessage, null);

            positioveButtom.gameObject.SetActive(true);
            ConfigurePosetiveButton(I2.Loc.LocalizationManager.GetTermTranslation("ok"), false, string.Empty, (buttonParams) => {
                Instance.block = false;
                Instance.Hide();

                // The caller's callback, if any, runs after block is cleared and Hide has started.
                if (callback != null) callback();
            });
            positioveButtom.Show(0.75f);

            HideLoaderIcon();

            Instance.block = true;
        });
    }
}
