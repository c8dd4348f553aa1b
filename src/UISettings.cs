/*
 * Runs the settings window. It has six tab buttons, each paired with a content container.
 * Switching tabs fades every container out and re-enables every button, then fades the chosen
 * container in while its button stays disabled. Opening the window at full alpha first reloads
 * every control from PlayerPrefs, GraphicsUtilities and the user's notification tags. Hiding it
 * writes the notification configuration back to those tags and sends them before fading out. Read
 * methods push stored values into controls; Apply methods write control values to PlayerPrefs,
 * GraphicsUtilities or AudioManager, several also reporting an analytics event.
 */
using System;
using UnityEngine;

using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;

using System.Linq;

public class UISettings : UIWindow
{
    public Button basicButton;
    public Button graphicsButton;
    public Button audioButton;
    public Button notificationsButton;
    public Button languageButton;
    public Button socialButton;

    public UIObject basicContainer;
    public UIObject graphicsContainer;
    public UIObject audioContainer;
    public UIObject notificationsContainer;
    public UIObject languageContainer;
    public UIObject socialContainer;


    public Dropdown cameraViewMode;
    public Slider controlSensivitySlider;

    public Toggle autoHorizon;
    public Toggle autoShooting;

    public Toggle invertVertical;

    public Toggle verticalSync;
    public Toggle postprocessingSync;
    public Toggle flares;
    public Toggle damageIndicator;

    public static string PRIVACY_POLICY_URL = "http://www.studio.example/privacypolicy/";
    public static string AGREEMENTS_URL = "http://www.studio.example/user-agreement/";

    public Slider hudLightIntensitySlider;
    public Slider markersLightIntensitySlider;

    public Dropdown graphicsDropDown;
    public Dropdown shipsDropDown;

    public Dropdown langDropDown;

    public Slider masterSlider;
    public Slider systemSlider;
    public Slider voiceSlider;
    public Slider musicSlider;
    public Slider sfxSlider;

    public UINotificationSettings notificationSettins;


    /// <summary>
    /// Set while a tab switch is fading; any tab request arriving meanwhile is dropped. Only the
    /// chosen container's fade-in completion clears it, so a fade that never completes leaves every
    /// tab blocked.
    /// </summary>
    bool m_tabBlock;

    /// <summary>
    /// Returns every tab to its closed state, then runs callback. The button reset happens
    /// synchronously before any fade starts.
    /// </summary>
    public void Reset(Action callback)
    {
        basicButton.interactable = true;
        graphicsButton.interactable = true;
        audioButton.interactable = true;
        notificationsButton.interactable = true;
        languageButton.interactable = true;
        socialButton.interactable = true;

        // The first delegate is the completion action and the six after it each fade one container
        // to alpha 0 over 0.1 s, handing their next continuation to Show so the helper knows when
        // that step ends; callback may be null, hence the null-conditional call.
        Corousync.WaitForComplete(() =>
        {
            callback?.Invoke();
        }, (next) =>
        {
            basicContainer.Show(0f, 0.1f, next);
        }, (next) =>
        {
            audioContainer.Show(0f, 0.1f, next);
        }, (next) =>
        {
            graphicsContainer.Show(0f, 0.1f, next);
        }, (next) =>
        {
            notificationsContainer.Show(0f, 0.1f, next);
        }, (next) =>
        {
            languageContainer.Show(0f, 0.1f, next);
        }, (next) =>
        {
            socialContainer.Show(0f, 0.1f, next);
        });
    }

    /// <summary>
    /// Показать настройки из ангара
    /// </summary>
    public void ShowSettingsFromHangar()
    {
        AppMetrica.Instance.ReportEvent("Show settings");

        Show();
    }

    public void ShowBasic()
    {
        // Ignores the click while another switch is still in progress, so two overlapping Reset
        // chains never race to show different containers.
        if (m_tabBlock) return;

        AppMetrica.Instance.ReportEvent("Show settings basic");

        m_tabBlock = true;

        Reset(() =>
        {
            basicContainer.Show(1f, 0.1f, () =>
            {
                m_tabBlock = false;
            });
        });

        // Must stay after the Reset call: Reset re-enables all buttons synchronously at its start,
        // so disabling first would be undone at once and the active tab would stay clickable.
        basicButton.interactable = false;
    }

    /// <summary>
    /// Same guarded sequence as ShowBasic, targeting the language container and button.
    /// </summary>
    public void ShowLanguage()
    {
        if (m_tabBlock) return;

        AppMetrica.Instance.ReportEvent("Show settings language");

        m_tabBlock = true;

        Reset(() =>
        {
            languageContainer.Show(1f, 0.1f, () =>
            {
                m_tabBlock = false;
            });
        });

        languageButton.interactable = false;
    }

    public void ShowGraphics()
    {
        if (m_tabBlock) return;

        AppMetrica.Instance.ReportEvent("Show settings graphics");

        m_tabBlock = true;

        Reset(() =>
        {
            graphicsContainer.Show(1f, 0.1f, () =>
            {
                m_tabBlock = false;
            });
        });

        graphicsButton.interactable = false;
    }

    public void ShowAudio()
    {
        if (m_tabBlock) return;

        AppMetrica.Instance.ReportEvent("Show settings audio");

        m_tabBlock = true;

        Reset(() =>
        {
            audioContainer.Show(1f, 0.1f, () =>
            {
                m_tabBlock = false;
            });
        });

        audioButton.interactable = false;
    }

    public void ShowNotifications()
    {
        if (m_tabBlock) return;

        AppMetrica.Instance.ReportEvent("Show settings notification");

        m_tabBlock = true;

        Reset(() =>
        {
            notificationsContainer.Show(1f, 0.1f, () =>
            {
                m_tabBlock = false;
            });
        });

        notificationsButton.interactable = false;
    }

    public void ShowSocial()
    {
        if (m_tabBlock) return;

        AppMetrica.Instance.ReportEvent("Show settings social");

        m_tabBlock = true;

        Reset(() =>
        {
            socialContainer.Show(1f, 0.1f, () =>
            {
                m_tabBlock = false;
            });
        });

        socialButton.interactable = false;
    }

    /// <summary>
    /// Fades the whole window in over 0.2 s and only then opens the basic tab, so the tab animation
    /// starts on a visible window.
    /// </summary>
    public override void Show()
    {
        Show(1f, 0.2f, () =>
        {
            ShowBasic();
        });
    }

    public override void Show(float alpha, float time, Action callback)
    {
        // The exact comparison limits the reload to full opening; fading out (alpha 0) or any
        // partial alpha skips it, so closing never overwrites controls.
        if (alpha == 1f)
        {
            ReadControlSensivity();
            ReadHudLightIntensitySensivity();
            ReadMarkersLightIntensitySliderSensivity();
            ReadLang();
            ReadGraphicsLevel();
            ReadCameraViewMode();
            ReadShipLevel();
            ReadMasterLevel();
            ReadSystemLevel();
            ReadMusicLevel();
            ReadVoiceLevel();
            ReadSFXLevel();
            ReadInvertVertical();
            ReadAutoHorizon();
            ReadAutoShooting();
            ReadVerticalSync();
            ReadPostprocessing();
            ReadFlares();
            ReadDamageIndicator();

            // Loads the notification toggles from the user's stored tags; Hide reads them back
            // through GetConfiguration, making the tags the round-trip store.
            notificationSettins.Configure(UserManager.Instance.tags);
        }

        base.Show(alpha, time, callback);
    }

    public void Hide()
    {
        // Saves and sends the notification configuration before the fade, so the tags are updated
        // even if the fade never finishes.
        UserManager.Instance.tags = notificationSettins.GetConfiguration();
        OneSignal.SendTags(UserManager.Instance.tags);

        Show(0f, 0.2f, () =>
        {
            // Passing null is allowed because Reset invokes its callback with a null check; this
            // leaves every tab hidden and every button enabled for the next opening.
            Reset(null);
        });
    }

    public void Update()
    {
        // Escape closes the window only while it is open, so a closed window ignores the key.
        if (isOpen && Input.GetKeyDown(KeyCode.Escape))
        {
            Hide();
        }
    }

    #region Read values

    public void ReadControlSensivity()
    {        
        // Defaults apply only when the key was never written: 0.5 for control sensitivity, and 1
        // for the two light-intensity sliders below.
        controlSensivitySlider.value = PlayerPrefs.GetFloat("control-sensivity", 0.5f);
    }

    public void ApplyControlSensivity(float sensivity)
    {
        PlayerPrefs.SetFloat("control-sensivity", sensivity);
    }


    public void ReadHudLightIntensitySensivity()
    {
        hudLightIntensitySlider.value = PlayerPrefs.GetFloat("hud-light-intensity", 1f);
    }

    public void ApplyHudLightIntensitylSensivity(float sensivity)
    {
        PlayerPrefs.SetFloat("hud-light-intensity", sensivity);
    }

    public void ReadMarkersLightIntensitySliderSensivity()
    {
        markersLightIntensitySlider.value = PlayerPrefs.GetFloat("markers-light-intensity", 1f);
    }

    public void ApplyMarkersLightIntensitySliderSensivity(float sensivity)
    {
        PlayerPrefs.SetFloat("markers-light-intensity", sensivity);
    }

    public void ReadAutoHorizon()
    {
        // Booleans are stored as ints; auto-horizon and auto-shooting default to 1 (on),
        // invert-vertical to 0 (off), and any stored value other than 1 reads as off.
        autoHorizon.isOn = PlayerPrefs.GetInt("auto-horizon", 1) == 1;
    }

    public void ApplyAutoHorizon(bool autoHorizon)
    {
        AppMetrica.Instance.ReportEvent("Apply setting horizont: " + autoHorizon);
        PlayerPrefs.SetInt("auto-horizon", autoHorizon ? 1 : 0);
    }

    public void ReadInvertVertical()
    {
        invertVertical.isOn = PlayerPrefs.GetInt("invert-vertical", 0) == 1;
    }

    public void ReadAutoShooting()
    {
        autoShooting.isOn = PlayerPrefs.GetInt("auto-shooting", 1) == 1;
    }

    public void ReadVerticalSync()
    {
        // Uses the no-default overload, which returns 0 for a missing key, so vertical sync shows
        // off until a value is stored.
        verticalSync.isOn = PlayerPrefs.GetInt("verticalSync") == 1;
    }

    public void ReadPostprocessing()
    {
        postprocessingSync.isOn = GraphicsUtilities.CurrentPostProcessing;
    }

    public void ReadFlares()
    {
        flares.isOn = GraphicsUtilities.CurrentFlares;
    }

    public void ReadDamageIndicator()
    {
        damageIndicator.isOn = GraphicsUtilities.DamageIndicator;
    }

    #endregion

    #region Apply values



    public void ApplyVerticalInversion()
    {
        AppMetrica.Instance.ReportEvent("Apply setting inversion: " + invertVertical.isOn);
        PlayerPrefs.SetInt("invert-vertical", invertVertical.isOn ? 1 : 0);
    }

    public void ApplyAutoShooting()
    {
        AppMetrica.Instance.ReportEvent("Apply setting autoshooting: " + autoShooting.isOn);
        PlayerPrefs.SetInt("auto-shooting", autoShooting.isOn ? 1 : 0);
    }

    public void ApplyVsync()
    {
        GraphicsUtilities.CurrentVerticalSync = verticalSync.isOn;
        AppMetrica.Instance.ReportEvent("Apply v-sync: " + verticalSync.isOn);
    }

    public void ApplyPostProcessing()
    {
        GraphicsUtilities.CurrentPostProcessing = postprocessingSync.isOn;

        // After the new value is stored, every post-process controller found in the loaded scenes
        // re-checks the settings, so live cameras change without a reload.
        var postProcessControllers = FindObjectsOfType<FXCameraPostProcessController>();

        foreach (var controller in postProcessControllers)
        {
            controller.CheckGraphicSettings();
        }

        AppMetrica.Instance.ReportEvent("Apply post process: " + postprocessingSync.isOn);
    }

    public void ApplyFlares()
    {
        GraphicsUtilities.CurrentFlares = flares.isOn;

        // Flares are refreshed through FXProFlaresController.StaticList rather than a scene
        // search.
        var flareControllers = FXProFlaresController.StaticList;

        foreach (var controller in flareControllers)
        {
            controller.CheckSettings();
        }

        AppMetrica.Instance.ReportEvent("Apply flares: " + flares.isOn);
    }

    public void ApplyDamageIndicator()
    {
        GraphicsUtilities.DamageIndicator = damageIndicator.isOn;
        AppMetrica.Instance.ReportEvent("Apply damage indicator: " + damageIndicator.isOn);
    }

    public void ReadLang()
    {
        // The stored language number is one-based and the dropdown index zero-based: the default 1
        // selects option 0, a stored 3 selects option 2.
        langDropDown.value = PlayerPrefs.GetInt("lang", 1) - 1;
    }

    public void ReadGraphicsLevel()
    {
        graphicsDropDown.value = GraphicsUtilities.CurrentGraphicsLevel;
    }

    public void ReadCameraViewMode()
    {
        cameraViewMode.value = GraphicsUtilities.CurrentCameraViewMode;
    }

    public void ReadShipLevel()
    {
        shipsDropDown.value = GraphicsUtilities.CurrentShipsLevel;
    }

    public void ApplyCameraViewMode(int level)
    {
        level = cameraViewMode.value;
        GraphicsUtilities.CurrentCameraViewMode = cameraViewMode.value;
        AppMetrica.Instance.ReportEvent("Apply camera view mode: " + cameraViewMode.value);
    }

    public void ApplyGraphics(int level)
    {
        level = graphicsDropDown.value;
        GraphicsUtilities.CurrentGraphicsLevel = graphicsDropDown.value;
        AppMetrica.Instance.ReportEvent("Apply graphics settings: " + graphicsDropDown.value);
    }

    public void ApplyShips(int level)
    {
        level = shipsDropDown.value;
        GraphicsUtilities.CurrentShipsLevel = shipsDropDown.value;

        // Each ShipOptimizer present in the scene recomputes its optimization at once so the new
        // ship level shows without a reload.
        var optimizers = FindObjectsOfType<ShipOptimizer>().ToList();

        foreach (var optimizer in optimizers)
        {
            optimizer.UpdateOptimization();
        }

        AppMetrica.Instance.ReportEvent("Apply graphics ship level: " + shipsDropDown.value);
    }

    /// <summary>
    /// Audio levels are read here from PlayerPrefs keys master, ship-systems, voice, music and sfx
    /// (default 1), while the matching Apply methods only pass the value to AudioManager.
    /// </summary>
    public void ReadMasterLevel()
    {
        masterSlider.value = PlayerPrefs.GetFloat("master", 1);
    }

    public void ApplyMasterLevel(float level)
    {
        AudioManager.SetMasterLevel(level);
    }

    public void ReadVoiceLevel()
    {
        voiceSlider.value = PlayerPrefs.GetFloat("voice", 1);
    }

    public void ReadMusicLevel()
    {
        musicSlider.value = PlayerPrefs.GetFloat("music", 1);
    }

    public void ApplySystemLevel(float level)
    {
        AudioManager.SetSystemLevel(level);
    }

    public void ReadSystemLevel()
    {
        systemSlider.value = PlayerPrefs.GetFloat("ship-systems", 1);
    }

    public void ApplyMusicLevel(float level)
    {
        AudioManager.SetMusicLevel(level);
    }

    /// <summary>
    /// Unlike the other audio Apply methods, this one takes no argument and reads the level
    /// straight from voiceSlider.
    /// </summary>
    public void ApplyVoiceLevel()
    {
        AudioManager.SetVoiceLevel(voiceSlider.value);
    }

    public void ReadSFXLevel()
    {
        sfxSlider.value = PlayerPrefs.GetFloat("sfx", 1);
    }

    public void ApplySFXLevel(float level)
    {
        AudioManager.SetSFXLevel(level);
    }

    #endregion

    /// <summary>
    /// Opens the static policy address; the link methods below open fixed addresses in the same
    /// way, some also reporting an analytics event.
    /// </summary>
    public void ShowPrivacyPolice()
    {
        Application.OpenURL(PRIVACY_POLICY_URL);
    }

    public void ShowUserAgreements()
    {
        Application.OpenURL(AGREEMENTS_URL);
    }

    public void RateUs()
    {
        Utilities.OpenRateUs();
    }

    public void Facebook()
    {
        Application.OpenURL("https://www.facebook.com/groups/example-group/");
    }

    public void VK()
    {
        Application.OpenURL("https://vk.com/example-group");

        AppMetrica.Instance.ReportEvent("Open VK from Settings");
    }

    public void Instagram()
    {
        Application.OpenURL("https://www.instagram.com/example-user/");

        AppMetrica.Instance.ReportEvent("Open Instagram from Settings");
    }

    public void MoreGames()
    {
        Application.OpenURL("https://play.google.com/store/apps/dev?id=YOUR_DEVELOPER_ID");

        AppMetrica.Instance.ReportEvent("Open More games from Settings");
    }
}
