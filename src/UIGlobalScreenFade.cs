/*
 * A single shared full-screen fade. Static FadeTo calls forward alpha, time and callback to
 * UIObject.Show on the registered instance. Awake forces the splash image to full opacity on every
 * instance, including duplicates that do not register. As a result, visible transparency comes
 * from the alpha given to FadeTo, not from the image colour.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIGlobalScreenFade : UIObject {
    //----------------------------------------------------------------------------------------------------
    static UIGlobalScreenFade m_instance = null;
    [SerializeField]
    private Image splashImage;
    //----------------------------------------------------------------------------------------------------
    public override void Awake() {
        if (m_instance == null) {
            base.Awake();

            m_instance = this;
        }

        // Only the alpha is reset to 1; the image's RGB is kept.
        Color splashColor = splashImage.color;
        if (splashColor.a != 1) {
            splashColor = new Color(splashColor.r, splashColor.g, splashColor.b, 1);
            splashImage.color = splashColor;
        }
    }
    //----------------------------------------------------------------------------------------------------
    public void OnDestroy() {
        if (m_instance == this) {
            m_instance = null;
        }
    }
    //----------------------------------------------------------------------------------------------------
    public static void FadeTo(float alpha) {
        // Time 0 and no callback are forwarded to Show.
        FadeTo(alpha, 0, null);
    }

    public static void FadeTo(float alpha, float time) {
        FadeTo(alpha, time, null);
    }

    public static void FadeTo(float alpha, float time, Action callback) {
        // Throws when no instance is registered, for example before Awake or after destruction.
        if (m_instance == null) throw new Exception("Instance is null");

        m_instance.Show(alpha, time, callback);
    }

}
