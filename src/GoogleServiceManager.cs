/*
 * Sets up Google Play Games and signs the player in. Init must run before AuthenticateRequest,
 * which goes through PlayGamesPlatform.Instance. Each sign-in result is logged, reported to
 * AppMetrica and written to ApplicationManager.Instance.isGuest before the caller's callback
 * receives it.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GoogleServiceManager : MonoBehaviour
{
    public static GoogleServiceManager Instance { get; private set; }

    public void Awake()
    {
        // The first instance to wake becomes the shared one; later copies stay alive but are not
        // reachable through Instance.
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

    public void Init(bool debug)
    {
        // In the editor the platform is never initialized or activated.
        if (Application.isEditor)
        {
            return;
        }

        Debug.LogFormat("{0} {1} - {2}: initialization service, debug - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, debug);
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().AddOauthScope("profile").AddOauthScope("email").Build();
        // InitializeInstance takes the config carrying the profile and email scopes and has to
        // come before Activate, which makes Play Games the active Social platform.
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = debug;
        PlayGamesPlatform.Activate();
    }

    public void AuthenticateRequest(System.Action<bool> callBack)
    {
        Debug.LogFormat("{0} {1} - {2}: start authentication", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
        PlayGamesPlatform.Instance.Authenticate((bool success) =>
        {
            // A failed sign-in is not treated as an error: the player continues as a guest, and
            // callBack still receives false.
            if (!success)
            {
                Debug.LogFormat("{0} {1} - {2}: goole play games authentication failed", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, this.name);
                Debug.LogFormat("{0} {1} - {2}: authenticate as Guest", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, this.name);
                AppMetrica.Instance.ReportEvent("Login as GUEST");
                ApplicationManager.Instance.isGuest = true;
            }
            else
            {
                Debug.LogFormat("{0} {1} - {2}: authentication success, username - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, this.name, Social.localUser.userName);
                AppMetrica.Instance.ReportEvent("Login as Google Play");
                ApplicationManager.Instance.isGuest = false;
            }
            callBack(success);
        });
    }

    public void SignOut()
    {
        PlayGamesPlatform.Instance.SignOut();
    }
}
