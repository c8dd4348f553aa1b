/*
 * A single shared overlay with a text label whose opacity is set through static Show overloads.
 * Every overload funnels into Show(text, alpha, time, callback), which uses a 0.5 fade time when
 * none is given. It replaces the label only for non-empty text, then fades through UIObject.Show.
 * Awake registers only the first instance and finds the label on the first child. A missing Text
 * is logged with a timestamp, but the instance is still registered, so ChangeText throws later.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIGlobalOverlayProcessing : UIObject {
    //----------------------------------------------------------------------------------------------------
    static UIGlobalOverlayProcessing m_instance = null;
    private Text label = null;
    //----------------------------------------------------------------------------------------------------
    public override void Awake() {
        if (m_instance == null) {
            // Duplicates skip base.Awake entirely, unlike the loading screen.
            base.Awake();

            label = transform.GetChild(0).GetComponent<Text>();
            if (label == null) {
                Debug.LogErrorFormat("{0} {1} - {2}: can't get Text component", 
                    System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
                    this.GetType().Name, name);
            }

            m_instance = this;
        }
    }
    //----------------------------------------------------------------------------------------------------
    public void OnDestroy() {
        if (m_instance == this) {
            m_instance = null;
        }
    }
    //----------------------------------------------------------------------------------------------------
    // Hides the overlay, as Show(0f, null) does.
    public static new void Show() {
        Show(0f, null);
    }

    public static void Show(float alpha, Action callback) {
        // Passing an empty string leaves the current label text untouched.
        Show(string.Empty, alpha, 0.5f, callback);
    }

    public static void Show(string text, float alpha) {
        Show(text, alpha, 0.5f);
    }

    public static void Show(string text, float alpha, float time) {
        Show(text, alpha, time, null);
    }

    public static void Show(string text, float alpha, Action callback) {
        Show(text, alpha, 0.5f, callback);
    }

    public static void Show(string text, float alpha, float time, Action callback) {
        // Null or empty text keeps the previous label, so a call that only changes alpha does not
        // wipe it.
        if (!string.IsNullOrEmpty(text)) {
            ChangeText(text);
        }

        FadeTo(alpha, time, callback);
    }
    public static void FadeTo(float alpha, float time, Action callback) {
        // Calls made before Awake or after destruction throw instead of being ignored.
        if (m_instance == null) throw new Exception("Instance is null");

        m_instance.Show(alpha, time, callback);
    }
    //----------------------------------------------------------------------------------------------------
    public static void ChangeText(string text) {
        if (m_instance == null) throw new Exception("Instance is null");
        if (m_instance.label == null) throw new Exception("Label is null");

        // Identical text is not reassigned.
        if (m_instance.label.text != text) {
            m_instance.label.text = text;
        }
    }
}
