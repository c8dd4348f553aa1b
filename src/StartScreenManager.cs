/*
 * Runs the start screen as a single Corousync waterfall in which each step starts only after the
 * previous one calls its callback. The order is fade, intro UI, two backend fetches, client setup
 * with an info dialog, push settings, connection, and the hangar load. Errors go to
 * ApplicationManager.OnError. A step that reports an error without calling callback leaves the
 * sequence stopped there.
 */
using System;
using UnityEngine;
using I2.Loc;


/// <summary>  
/// This class initialize main UI elements & start application.
/// </summary>
public class StartScreenManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; a later instance does not replace it.
    /// </summary>
    public static StartScreenManager Instance { get; private set; }

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Init()
    {
        // start screen initialization process
        Corousync.Waterfall(
            ApplicationManager.OnError,

            // fade BG
            callback =>
            {
                // Waits one second of scaled time, then fades to clear. The next step starts when
                // the fade calls back.
                Corousync.Wait(1f, ApplicationManager.OnError, () =>
                {
                    SceneFadeInOut.Instance.FadeTo(Color.clear, callback);
                    return;
                });


            },

            // intro UI crutch
            callback =>
            {
                StartScreenUIManager.Instance.StartUI(callback);
            }
            ,

            // download game description data
            callback =>
            {
                // The fetched data is not read here; this step only waits for the request to
                // succeed.
                BackendManager.FetchDescriptionData(ApplicationManager.OnError, (HttpDescriptionData inputDescriptionData) =>
                {
                    callback();
                });
            },

            // download game settings
            callback =>
            {
                BackendManager.FetchFullGameData(ApplicationManager.OnError, (HttpFullGameData inputGameData) =>
                {
                    callback();
                });
            },

            callback =>
            {
            // These three steps call back synchronously, so the waterfall passes through them
            // without waiting a frame.
            callback();
            },

            callback =>
            {
            callback();
            },

            callback =>
            {
            callback();
            },

            // show alpha notification dialog
            callback =>
            {
                // The client is initialized before the branch, so this happens in the editor too.
                // Outside the editor, the step waits for the player to confirm the info dialog,
                // stores that in PlayerPrefs, and continues once the dialog is hidden.
                BattlesClient.Instance.Init(BackendManager.auth);
                if (Application.isEditor)
                {
                    callback();
                }
                else
                {
                    UINotification.Instance.Hide();

                    StartScreenUIManager.Instance.ShowInfoForPlayer(1f, buttonParams =>
                    {
                        PlayerPrefs.SetString("alpha-info", "true");
                        StartScreenUIManager.Instance.HideInfoForPlayer(callback);
                    });
                }
            },

            //show push settings
            callback =>
            {
                // The dialog appears until the settings have been sent once, because the stored
                // flag skips it after that. If sending throws, the error is reported and callback
                // is not called, so the sequence stops here.
                if (PlayerPrefs.GetString("notification-settings", "false").Equals("false"))
                {
                    StartScreenUIManager.Instance.ShowNotificationSettings(() =>
                    {
                        try
                        {
                            OneSignal.SendTags(StartScreenUIManager.Instance.pushSettings.toggle.GetConfiguration());
                            PlayerPrefs.SetString("notification-settings", "true");
                            StartScreenUIManager.Instance.HidePushNotificationSettings(0, callback);
                        }
                        catch(Exception ex)
                        {
                            ApplicationManager.OnError(ex);
                        }
                    });
                }
                else
                {
                    callback();
                }
            },

            // show connecting message
            callback =>
            {
                UINotification.Instance.ShowLoaderIcon();
                UINotification.Instance.ChangeNotificationMessage(0.5f, LocalizationManager.GetTermTranslation("connecting-process"), callback);
            },

            // connect battle client
            callback =>
            {
                // A failed connection reports an error and never calls callback, so the hangar
                // load does not start.
                BattlesClient.Instance.Connect(connect =>
                {
                    if (connect)
                    {
                        callback();
                    }
                    else
                    {
                        ApplicationManager.OnError(new Exception("battle client connection error"));
                    }

                });
            },

            // load hangar async
            callback =>
            {
                UINotification.Instance.ShowLoaderIcon();

                var loadingText = LocalizationManager.GetTermTranslation("hangar_loading");

                UINotification.Instance.ChangeNotificationMessage(0.5f, loadingText + " 0%", () =>
                {
                    // showing loading percentage
                    ApplicationManager.Instance.LoadLevelAsync("hangar", (progress) =>
                        {
                            // progress is a fraction, so 0.42 shows as 42%.
                            UINotification.Instance.message.SetText(loadingText + " " + (progress * 100f).ToString("F0") + "%");
                        }, asyncOperation =>
                        {
                            UINotification.Instance.Hide(1f);

                            StartScreenUIManager.Instance.fade.FadeTo(Color.black, () =>
                            {
                                // The scene may activate only after the screen is black, so the
                                // switch happens behind the fade.
                                asyncOperation.allowSceneActivation = true;
                                callback();
                            });
                        });

                });
            }
            );

    }
}
