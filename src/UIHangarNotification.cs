/*
 * A hangar popup that sets a label and content, moves a selector over one of four slots by
 * notification type, and fades in over 0.2. A Corousync wait of 5 then fades it out on its own.
 * The callback given with the notification is stored and runs only when ShowDetail is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIHangarNotification : UIObject {
    public enum NotificationType {
        messages,
        pilotsCommunity,
        settings,
        exit,
    }
    public Text label;
    public Text content;
    public RectTransform selector;

    private Action m_callback = null;
    private Coroutine m_wait = null;

    public void ShowNotification(string labelString, string contentString, NotificationType notificationType, Action callback) {
        ShowNotification(labelString, Color.white, contentString, Color.white, notificationType, callback);
    }
    public void ShowNotification(string labelString, Color labelColor, string contentString, Color contentColor, NotificationType notificationType, Action callback) {
        // Stopping the previous timer keeps an earlier auto-hide from cutting the new notification
        // short.
        if (m_wait != null) {
            Corousync.StopCorousync(m_wait);
        }
        m_callback = callback;
        switch(notificationType) {
            case NotificationType.messages:
                // Slots step 130 apart on x, from -390 for messages to 0 for exit, all at y 15.
                selector.localPosition = new Vector3(-390, 15, 0);
                break;
            case NotificationType.pilotsCommunity:
                selector.localPosition = new Vector3(-260, 15, 0);
                break;
            case NotificationType.settings:
                selector.localPosition = new Vector3(-130, 15, 0);
                break;
            case NotificationType.exit:
                selector.localPosition = new Vector3(0, 15, 0);
                break;
        }
        label.text = labelString;
        content.text = contentString;
        Show(1, 0.2f);
        // m_wait is cleared when the timer fires.
        m_wait = Corousync.Wait(5, () => {
            m_wait = null;
            Show(0, 0.2f);
        });
    }
    public void Hide() {
        if (m_wait != null) {
            Corousync.StopCorousync(m_wait);
        }
        Show(0, 0.2f);
    }
    public void ShowDetail() {
        // The popup hides before the callback runs; the callback stays stored, so a second
        // ShowDetail runs it again.
        Hide();
        if (m_callback != null) {
            m_callback();
        }
    }

}
