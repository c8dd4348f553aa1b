/*
 * Counts main-menu scene loads, stores the counters in PlayerPrefs, and decides whether to play a
 * Unity Ads video after a menu load. Only the first registered Instance reacts to scene loads.
 * ShowAds stores a callback, and HandleUAdsShowResult later calls it with true or false, either
 * from the ad's result callback or straight away when no ad is ready. Start initializes the
 * Advertisement API with the serialized game id before any video can be shown.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsController : MonoBehaviour 
{
    /// <summary>
    /// PlayerPrefs key for the running total of main-menu loads across sessions; the code only ever
    /// increments it.
    /// </summary>
    public const string MENU_LAUNCH_COUNT = "MainMenuLaunchCount";
    /// <summary>
    /// PlayerPrefs key that Start reads back into the interleaving counter, so the gap between ads
    /// carries over between sessions.
    /// </summary>
    public const string MENU_LAUNCH_INTERLEAVING_COUNT = "MainMenuInterleavingCount";

    public enum AdsMainMenuType
    {
        ALWAYS_SHOW,
        SHOW_AFTER_NEXT_MAINMENU
    }
    [SerializeField]
    [Header("Ads setting")]
    private string m_gameId = string.Empty;
    /// <summary>
    /// Callback from the most recent ShowAds call; each call replaces it, so only the latest caller
    /// hears the result.
    /// </summary>
    private Action<bool> m_AdsShowHandler;
    private bool m_rewarded;

    public static AdsController Instance
    {
        get;
        private set;
    }

    [Header("Enable Ads After exit to Menu?")]
    public bool enableMainMenuAds = true;
    [Header("Work in eitor?")]
    public bool _workInEditor = false;

    /// <summary>
    /// Per-session count of main-menu loads; unlike the stored total, it starts at zero on every
    /// run.
    /// </summary>
    private int _mainMenuLoadedCount = 0;
    private int _mainMenuLaunchInterleaving = 0; //Ads will be showed only every X menuLaunches 

    
    [Header("This componen must be under Ads Behaviour")]
    public AdsMainMenuType Behaviour = AdsMainMenuType.SHOW_AFTER_NEXT_MAINMENU;
    /// <summary>
    /// The session count of menu loads must be strictly greater than this value before an ad can be
    /// shown.
    /// </summary>
    public int MenuLaunchAdsCount = 1;
    public int MainMenuTotalLaunchCount = 5;
    public int MainMenuLaunchInterleavingMax = 1; //Ads will be showed only every X menuLaunches 

    public void Awake()
    {
        // The first instance wins; later copies stay alive but return early from OnLevelWasLoaded.
        if (Instance == null)
        {
            Instance = this;
        }
    }


    void Start()
	{
        Advertisement.Initialize(m_gameId);

        // GetInt yields 0 when the key was never written, so the first run starts the gap counter
        // at zero.
        _mainMenuLaunchInterleaving = PlayerPrefs.GetInt(MENU_LAUNCH_INTERLEAVING_COUNT);
	}

    /// <summary>
    /// Any disabled flag or non-menu scene returns before any counter changes, so only main-menu
    /// loads are counted.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (Instance != this)
        {
            return;
        }

        if (!enableMainMenuAds)
        {
            return;
        }
        if (!Utilities.AdsIsEnabled())
        {
            return;
        }

        if (Utilities.IsMainMenu())
        {
            _mainMenuLoadedCount = _mainMenuLoadedCount + 1;
            _mainMenuLaunchInterleaving = _mainMenuLaunchInterleaving + 1;
            PlayerPrefs.SetInt(MENU_LAUNCH_COUNT, PlayerPrefs.GetInt(MENU_LAUNCH_COUNT) + 1);
            // The interleaving value is saved before the ad decision, so a reset below reaches
            // PlayerPrefs only on the next menu load.
            PlayerPrefs.SetInt(MENU_LAUNCH_INTERLEAVING_COUNT, _mainMenuLaunchInterleaving);
        }
        else
        {
            return;
        }

        bool showAds = false;

        switch (Behaviour)
        {
            
            case AdsMainMenuType.ALWAYS_SHOW:
                showAds = true;
                break;
            case AdsMainMenuType.SHOW_AFTER_NEXT_MAINMENU:
                // With defaults 1, 5 and 1: a session count of 2, a total of 5 and a gap of 2 show
                // an ad and reset the gap; the next load gives a gap of 1, which is not over 1,
                // and the load after that shows again.
                if (_mainMenuLoadedCount > MenuLaunchAdsCount && PlayerPrefs.GetInt(MENU_LAUNCH_COUNT) >= MainMenuTotalLaunchCount && _mainMenuLaunchInterleaving > MainMenuLaunchInterleavingMax)
                {
                    showAds = true;
                    _mainMenuLaunchInterleaving = 0;
                }
                break;
            
        }

        if (showAds)
            ShowAds(null);
    }

    public void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
    #region publicAPI

    /// <summary>
    /// Resets only the in-memory gap counter; both PlayerPrefs values stay as they are.
    /// </summary>
    public void ClearTrackers()
    {
        _mainMenuLaunchInterleaving = 0;
    }

    /// <summary>
    /// The rewarded flag picks the placement key; when it is not ready, the handler gets false
    /// synchronously through HandleUAdsShowResult.
    /// </summary>
    public void ShowAds(Action<bool> adsShowHandler, bool rewarded = false)
    {
        //Save Ads Handler
        m_AdsShowHandler = adsShowHandler;

        string adsKey = rewarded ? "rewardedVideo" : "video";
        if (Advertisement.IsReady(adsKey))
        {
            Debug.Log("Show UAds");
            ShowOptions targetOptions = new ShowOptions
            {
                resultCallback = HandleUAdsShowResult
            };
            Advertisement.Show(adsKey, targetOptions);
        }
        else
        {
            Debug.Log("UAds is not ready");
            HandleUAdsShowResult(ShowResult.Failed);
        }
    }

    #endregion

    #region UAdsShowCallBack

    /// <summary>
    /// The handler is called with true on Finished, and with false on Skipped and Failed, so a
    /// waiting caller can hide its overlay.
    /// </summary>
    public void HandleUAdsShowResult(ShowResult result)
    {
        // Both branches report the outcome to AppMetrica before invoking the stored handler.
        switch (result)
        {
            case ShowResult.Finished:
                {
                    AppMetrica.Instance.ReportEvent("Advertisement Succes!");
                    if (m_AdsShowHandler != null)
                    {
                        m_AdsShowHandler(true);
                    }
                    break;
                }
            case ShowResult.Skipped:
            case ShowResult.Failed:
                {
                    Debug.Log("Reason " + result);
                    AppMetrica.Instance.ReportEvent("Advertisement Failed: " + result.ToString());
                    if (m_AdsShowHandler != null)
                    {
                        m_AdsShowHandler(false);
                    }
                    break;
                }
        }
    }

    #endregion
}
