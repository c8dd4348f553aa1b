/*
 * A single shared loading screen that shows a splash prefab, picked at random or by index,
 * together with a tip and a label. It fades both in and out as a pair. Every static method goes
 * through m_instance, which the first Awake sets and OnDestroy clears. ShowScreen clones the
 * splash under this object and refreshes the tip, then runs two fade steps through
 * Corousync.WaitForComplete with the caller's callback. HideScreen fades both out and destroys the
 * clone.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIGlobalLoadingScreen : UIObject {
    //----------------------------------------------------------------------------------------------------
    static UIGlobalLoadingScreen m_instance = null;
    public Text label = null;
    public Text loadingState = null;
    /// <summary>
    /// Splash prefabs; an index passed to ShowScreen must be within 0 to Length - 1.
    /// </summary>
    public UISplash[]splash = null;
    private int m_splashId = 0;
    public UITips uiTips = null;
    /// <summary>
    /// The instantiated splash clone, or null when none is shown; both ShowScreen and HideScreen
    /// branch on this.
    /// </summary>
    private UISplash m_currentSplash = null;
    //----------------------------------------------------------------------------------------------------
    public override void Awake() {
        // Only the first instance registers; a later duplicate still runs base.Awake, but static
        // calls never reach it.
        if (m_instance == null) {
            m_instance = this;
        }

        base.Awake();
    }
    //----------------------------------------------------------------------------------------------------
    public void OnDestroy() {
        // Clearing only when this is the registered instance keeps a destroyed duplicate from
        // unregistering the live one.
        if (m_instance == this) {
            m_instance = null;
        }
    }
    //----------------------------------------------------------------------------------------------------
    public static void ShowScreen() {
        // The int overload of Random.Range excludes its upper bound, so three splashes give 0, 1
        // or 2; an empty array gives 0, which then fails at the array access.
        int id = UnityEngine.Random.Range(0, m_instance.splash.Length);
        ShowScreen(id);
    }

    public static void ShowScreen(float speed, Action callback) {
        int id = UnityEngine.Random.Range(0, m_instance.splash.Length);
        ShowScreen(id, speed, callback);
    }

    public static void ShowScreen(int id) {
        ShowScreen(id, 1.0f, null);
    }

    /// <summary>
    /// Each call instantiates a fresh splash; one still shown from an earlier call without
    /// HideScreen is destroyed first.
    /// </summary>
    public static void ShowScreen(int id, float speed, Action callback) {
        if (m_instance.m_currentSplash != null) {
            GameObject.Destroy(m_instance.m_currentSplash.gameObject);
        }
        m_instance.m_splashId = id;
        // The stored id is only used for this lookup and is not range-checked here.
        m_instance.m_currentSplash = GameObject.Instantiate(m_instance.splash[m_instance.m_splashId]).GetComponent<UISplash>();
        m_instance.m_currentSplash.transform.SetParent(m_instance.transform);

        // The first argument runs once both steps have called their next continuation.
        Corousync.WaitForComplete(callback,
            next => {
                // The tip is refreshed before the fade-in starts, so the new tip is what appears.
                m_instance.uiTips.UpdateTip();
                m_instance.Show(1, speed, next);
            },
            next => {
                m_instance.m_currentSplash.Show(1, speed, next);
            });
    }

    public static void HideScreen() {
        HideScreen(1.0f, null);
    }

    public static void HideScreen(float speed, Action callback) {
        // With no splash the callback runs here immediately, and only here: the parallel fades
        // then complete with nothing left to call.
        if (m_instance.m_currentSplash == null && callback != null) {
            callback();
            callback = null;
        }

        Corousync.WaitForComplete(() => {
            if (callback != null) {
                callback();
            }
        },
        next => {
            // The screen fades at the given speed, while the splash below always fades at 1.0.
            m_instance.Show(0, speed, next);
        },
        next => {
            if (m_instance.m_currentSplash != null) {
                m_instance.m_currentSplash.Show(0, 1.0f, () => { 
                    // The clone is destroyed only after its fade-out ends, and the field is nulled
                    // so a later ShowScreen or HideScreen sees no splash; next is called last.
                    GameObject.Destroy(m_instance.m_currentSplash.gameObject);
                    m_instance.m_currentSplash = null;
                    next();
                });
            }
            else {
                next();
            }
        });
    }
    //----------------------------------------------------------------------------------------------------
    public static void SetLabel(string labelString) {
        m_instance.label.text = labelString;
    }
    //----------------------------------------------------------------------------------------------------
    public static void SetLoadingState(string loadingStateString) {
        m_instance.loadingState.text = loadingStateString;
    }
}
