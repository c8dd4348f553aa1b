/*
 * Boots the game as either a client or a dedicated host, and routes errors and push notifications
 * to global dialogs. Awake registers the first instance and sets network limits and push callbacks
 * before Start runs. Start loads cached game data, falling back to bundled data, then branches to
 * InitAsClient or InitAsServer. Push payload entries that cannot be handled at once are kept in
 * scheduledTasks for later code to read. The static OnError and OnNotification pick a dialog and
 * retry path from the exception message, and some paths rethrow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class ApplicationManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and cleared in OnDestroy; the static helpers below reach Quit and
    /// OpenGooglePlayURL through it, so they need a live manager.
    /// </summary>
    public static ApplicationManager Instance { get; private set; }

    [HideInInspector] public bool isServer;
    [HideInInspector] public int blockBattlePort = 11_301;

    [HideInInspector] public int maxKillsPerRound = 20;
    [HideInInspector] public int battleTime = 10 * 60; // 10 minutes
    [HideInInspector] public bool isGuest;

    [HideInInspector] public float victoryBooster = 1.3f;
    [HideInInspector] public int rank = 1;

    public static string currentMap;

    /// <summary>
    /// Filled from push payload keys by both notification handlers; on a duplicate key the first
    /// value stays and later ones are dropped.
    /// </summary>
    public Dictionary<string, object> scheduledTasks = new Dictionary<string, object>();

    public void Awake()
    {
        // The first instance wins. Destroy is deferred to the end of the frame, so a duplicate
        // returns here and leaves the push handlers with the first.
        if (Instance == null)
            Instance = this;
        else
        {
            Destroy(gameObject);
            return;
        }
        
        // These connection limits are set in Awake so they are already in place when InitAsServer
        // calls StartHost after Start.
        NetworkManager.singleton.connectionConfig.MaxSentMessageQueueSize = 4096;
        NetworkManager.singleton.connectionConfig.MaxCombinedReliableMessageCount = 1;

        NetworkManager.singleton.connectionConfig.NetworkDropThreshold = 50;
        NetworkManager.singleton.connectionConfig.OverflowDropThreshold = 50;

        OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.VERBOSE, OneSignal.LOG_LEVEL.NONE);

        OneSignal.StartInit("ONESIGNAL_APP_ID").
            InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None).
            HandleNotificationReceived(HandleNotificationReceived).
            HandleNotificationOpened(HandleNotificationOpened).
            EndInit();
    }

    public void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void Start()
    {
        try
        {
            // Cached game data is stored under a key built from the backend host, so each host has
            // its own cache.
            var json = PlayerPrefs.GetString(
                BackendManager.instance.Host + "/data/game",
                string.Empty);

            // An empty or missing cache falls back to the bundled LocalData.game.
            var data = JsonMapper.ToObject<HttpFullGameData>(
                    string.IsNullOrEmpty(json) ? LocalData.game : json);

            BackendManager.LoadLocalFullGameData(data);
        }
        catch (Exception ex) { OnError(ex); }
        finally
        {
            // Runs even when parsing or loading fails; if OnError rethrows for an unknown message,
            // initialization still happens before the exception leaves Start.
            if (!isServer)
                InitAsClient();
            else
                InitAsServer();
        }
    }

    /// <summary>
    /// In the main menu only a battleId payload is acted on, and other keys are just logged;
    /// elsewhere every key is queued in scheduledTasks.
    /// </summary>
    public void HandleNotificationReceived(OSNotification result)
    {
        Debug.LogFormat("{0} {1} - {2}: receive push notification",
                DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

        foreach (var pair in result.payload.additionalData)
            Debug.Log(string.Format("{0}:{1}", pair.Key, pair.Value));

        if (Utilities.IsMainMenu())
        {
            if (result.payload.additionalData.ContainsKey("battleId"))
                UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1.0f, 0.5f, () =>
                {
                    // Hangar data is refreshed before the battle is looked up, so the battle named
                    // in the push is in the user info when GetBattle runs.
                    Hangar.UpdateForBattleNotification(() =>
                    {
                        UIDetailedBattleResult.Instance.Open(UserManager.Instance.userInfo.GetBattle(result.payload.additionalData["battleId"].ToString()));
                        // Show is called again with 0.0f once the result window is open.
                        UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0.0f, 0.5f, null);
                    });
                });
        }
        else
        {
            foreach (var pair in result.payload.additionalData)
                if (!scheduledTasks.ContainsKey(pair.Key))
                    scheduledTasks.Add(pair.Key, pair.Value);
        }
    }

    /// <summary>
    /// Unlike HandleNotificationReceived, this queues every payload entry whatever scene is active.
    /// </summary>
    public void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        Debug.LogFormat("{0} {1} - {2}: receive push notification",
                DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

        foreach (var pair in result.notification.payload.additionalData)
        {
            Debug.Log(string.Format("{0}:{1}", pair.Key, pair.Value));

            if (!scheduledTasks.ContainsKey(pair.Key))
                scheduledTasks.Add(pair.Key, pair.Value);
        }
    }


    public void InitAsClient()
    {
        Debug.LogFormat("{0} {1} - {2}: StarCombat client initialization!",
                DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

        // The manager lives through scene loads, because both init paths replace the boot scene.
        DontDestroyOnLoad(gameObject);

        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        GoogleServiceManager.Instance.Init(true);

        string tutorialScene = string.Empty;
        if (PlayerPrefs.HasKey("tutorial"))
            tutorialScene = PlayerPrefs.GetString("tutorial");

        // A missing "tutorial" key sends the player to the training mission; any stored value,
        // even an empty one, goes to the start screen.
        if (!PlayerPrefs.HasKey("tutorial"))
            GameNetworking.Instance.LoadBasicTrainingMission();
        else
            SceneManager.LoadScene("start-screen");
    }

    /// <summary>
    /// currentMap must be set before this runs, because it is the scene the host loads.
    /// </summary>
    public void InitAsServer()
    {
        DontDestroyOnLoad(gameObject);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        BackendManager.FetchFullGameData(error =>
        {
            // A host that cannot fetch game data exits instead of running on cached data.
            Quit();
        },
        data =>
        {
            GoogleServiceManager.Instance.Init(true);

            // LoadScene finishes on the next frame, so StartHost runs while the current scene is
            // still loaded.
            SceneManager.LoadScene(currentMap);

            Debug.LogFormat("{0} {1} - {2}: start host on {3}:{4}",
                    DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name,
                    NetworkManager.singleton.networkAddress,
                    NetworkManager.singleton.networkPort);

            NetworkManager.singleton.StartHost();

            // If StartHost did not bring networking up, for example because the port is taken, the
            // process quits.
            if (!NetworkManager.singleton.isNetworkActive)
                Instance.Quit();
        });
    }

    public void LaunchGame()
    {
        StartScreenManager.Instance.Init();
    }

    public void Quit()
    {
        Debug.LogFormat("{0} {1} - {2}: quit",
                DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

        // Application.Quit is called only from the fade's completion callback.
        UIGlobalScreenFade.FadeTo(1.0f, 1.0f, () =>
        {
            Application.Quit();
        });
    }

    public void OpenGooglePlayURL()
    {
        string url = "https://play.google.com/store/apps/details?id=com.lorrafen.starcombat";
        Application.OpenURL(url);

        AppMetrica.Instance.ReportEvent("Open Google Play Link");
    }

    public void OpenPrivacyPolicyURL()
    {
        string url = "http://privacy.example/privacy-policy";
        Application.OpenURL(url);
        AppMetrica.Instance.ReportEvent("OpenPrivayPolicy"); 
    }

    public void OpenVKURL()
    {
        string url = "https://vk.com/example-community";
        Application.OpenURL(url);
        AppMetrica.Instance.ReportEvent("Open VK"); 
    }

    public void OpenFacebookURL()
    {
        string url = "https://www.facebook.com/groups/000000000000000/";
        Application.OpenURL(url);
        AppMetrica.Instance.ReportEvent("Open Facebook"); 
    }

    public void OpenYoutubeURL()
    {
        string url = "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID/videos";
        Application.OpenURL(url);
        AppMetrica.Instance.ReportEvent("Open Youtube"); 
    }

    public void LoadLevelAsync(string levelName)
    {
        // Only this overload lets the scene activate on its own; the others hold activation until
        // the callback's receiver sets allowSceneActivation.
        StartCoroutine(LoadLevelAsyncProcess(levelName, null, null, true));
    }

    public void LoadLevelAsync(string levelName, System.Action<AsyncOperation> callback)
    {
        StartCoroutine(LoadLevelAsyncProcess(levelName, null, callback, false));
    }

    public void LoadLevelAsync(string levelName, System.Action<float> progress, System.Action<AsyncOperation> callback)
    {
        StartCoroutine(LoadLevelAsyncProcess(levelName, progress, callback, false));
    }

    IEnumerator LoadLevelAsyncProcess(string levelName, System.Action<float> progress, System.Action<AsyncOperation> callback, bool allowSceneActivation)
    {
        Debug.LogFormat("{0} {1} - {2}: start async load level - {3}",
                DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, levelName);

        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(levelName);
        asyncOperation.allowSceneActivation = allowSceneActivation;

        // With activation held, Unity stops progress at 0.9, so the loop waits for 0.9 instead of
        // isDone; the same threshold ends the loop when activation is allowed.
        while (asyncOperation.progress < 0.9f)
        {
            if (progress != null)
                progress(asyncOperation.progress);
            yield return null;
        }

        // Progress is reported as 1.0 once loading reaches 0.9, so a progress bar can fill before
        // activation.
        if (progress != null)
            progress(1.0f);

        Debug.LogFormat("{0} {1} - {2}: level - {3} successfully loaded!",
                DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, levelName);

        if (callback != null)
            callback(asyncOperation);
    }

    public static void OnError(Exception ex)
    {
        OnError(ex, null);
    }

    public static void OnError(Exception ex, Action callback)
    {
        // The exception message picks the dialog: two connection messages offer a retry, "Wrong
        // version" sends the player to the store, and anything else goes to the default branch.
        switch (ex.Message)
        {
            case "InternalError":
            case "Cannot connect to destination host":

                UIGlobalDialogWindow.GlobalNotify(
                    LocalizationManager.GetTermTranslation("unable-to-complete-action").ToUpper(),
                    LocalizationManager.GetTermTranslation("internet-connection-error"),
                    LocalizationManager.GetTermTranslation("retry").ToUpper(),
                    () =>
                    {
                        AppMetrica.Instance.ReportEvent("Retry connection!");
                        // The callback is optional here, and without one the retry button only
                        // closes the dialog.
                        if (callback != null)
                            callback();
                    });
                
                break;
            case "Wrong version":
                UIGlobalDialogWindow.GlobalNotify(
                    LocalizationManager.GetTermTranslation("unable-to-complete-action").ToUpper(),
                    LocalizationManager.GetTermTranslation(ex.Message),
                    LocalizationManager.GetTermTranslation("update").ToUpper(),
                    () =>
                    {
                        AppMetrica.Instance.ReportEvent("Wrong version go to UPDATE page");
                        Instance.OpenGooglePlayURL();
                        Instance.Quit();
                    });
                break;
            default:

                if (callback != null)
                {
                    string pureMessage = ex.Message;
                    string translatedMessage = LocalizationManager.GetTermTranslation(pureMessage);

                    // An untranslated message falls back to a generic term, with the raw text
                    // appended; for a message "Timeout" with no term, the dialog reads the generic
                    // text followed by "(Timeout)".
                    if (string.IsNullOrEmpty(translatedMessage))
                        translatedMessage = LocalizationManager.GetTermTranslation("connection-server-error");

                    UIGlobalDialogWindow.GlobalNotify(
                    LocalizationManager.GetTermTranslation("unable-to-complete-action").ToUpper(),
                    translatedMessage + " (" + pureMessage + ")",
                    LocalizationManager.GetTermTranslation("retry").ToUpper(),
                    () =>
                    {
                        AppMetrica.Instance.ReportEvent("Retry action!");
                        callback();
                    });
                }
                else
                {
                    UIGlobalDialogWindow.GlobalNotify(
                        LocalizationManager.GetTermTranslation("error").ToUpper(),
                        LocalizationManager.GetTermTranslation(ex.Message),
                        LocalizationManager.GetTermTranslation("exit").ToUpper(),
                        Instance.Quit);
                    // With no retry callback, the exit dialog is shown and the exception is
                    // rethrown, so ReportError below is not reached on this path.
                    throw ex;
                }

                break;
        }

        AppMetrica.Instance.ReportError(ex.Source, ex.Message);

    }

    public static void OnNotification(Exception ex)
    {
        OnNotification(ex, null);
    }

    /// <summary>
    /// Reports first, then shows an OK dialog; without a callback it rethrows after the dialog is
    /// queued.
    /// </summary>
    public static void OnNotification(Exception ex, Action callback)
    {
        AppMetrica.Instance.ReportError(ex.Source, ex.Message);

        UIGlobalDialogWindow.GlobalNotify(
            LocalizationManager.GetTermTranslation("error"),
            LocalizationManager.GetTermTranslation(ex.Message),
            LocalizationManager.GetTermTranslation("ok").ToUpper(),
            callback);

        if (callback == null)
            throw ex;
    }
}
