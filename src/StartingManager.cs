/*
 * Runs the client's startup sequence as a chain of callbacks. After a fade, it sets up
 * push-notification data, then signs in to Google Play Games (or continues as a guest),
 * authenticates with the backend, fetches static data and descriptions, shows the privacy policy
 * once, connects to the battle server and finally loads the hangar scene. Each network step
 * retries itself through ApplicationManager.OnError or a dialog, and the next step runs only from
 * the previous step's success callback. Loading-screen text and analytics events are updated at
 * each stage.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using I2.Loc;

public class StartingManager : MonoBehaviour {

    public UINotificationSettings uiNotificationSettings;

    public void Start() {

        // The "initialization" timer started here is stopped only once the server connection
        // succeeds, so it spans the whole chain.
        Corousync.StartTimer("initialization");

        AppMetrica.Instance.ReportEvent("Initialization");
        UIGlobalLoadingScreen.ShowScreen();
		UIGlobalScreenFade.FadeTo(0, 2, () => {
            Init();
			UIGlobalLoadingScreen.SetLoadingState(LocalizationManager.GetTermTranslation("authentication"));
            AppMetrica.Instance.ReportEvent("Authentication");
            GooglePlayGamesAuth(() => {
                AppMetrica.Instance.ReportEvent("Send token authentication");
                Auth(()=> {
                    AppMetrica.Instance.ReportEvent("Fetch data");
					UIGlobalLoadingScreen.SetLoadingState(LocalizationManager.GetTermTranslation("fetching-static-data"));
                    FetchStaticData(() => {
                        AppMetrica.Instance.ReportEvent("Fetch data completed");
                        ShowUpdatedPrivacyPolicy(() => {
                            AppMetrica.Instance.ReportEvent("Connectiong to server");
							UIGlobalLoadingScreen.SetLoadingState(LocalizationManager.GetTermTranslation("connecting-process"));
                            ConnectingToServer(() => {
                                Corousync.StopTimer("initialization");
                                LoadHangar();
                            });
                            // This runs as soon as ConnectingToServer has been started, not after
                            // it finishes, so the policy is stamped once the user gets past the
                            // policy step, even if the connection is still retrying.
                            StampPrivacyPolicy();
                        });
                    });
                });
            });
        });
    }

    private void Init() {

        if(UserManager.Instance != null) {
            // Tag values arrive as objects and are stored as strings; null becomes an empty
            // string. A duplicate key would make Add throw.
            OneSignal.GetTags(delegate (Dictionary<string, object> inputTags) {
                Dictionary<string, string> myTags = new Dictionary<string, string>();

                foreach (KeyValuePair<string, object> tag in inputTags) {
                    myTags.Add(tag.Key, tag.Value == null ? string.Empty : tag.Value.ToString());
                }

                UserManager.Instance.tags = myTags;
            });

            // Stores the notification user id and push token on UserManager when they become
            // available.
            OneSignal.IdsAvailable((userID, pushToken) => {
                UserManager.Instance.notificationId = userID;
                UserManager.Instance.notificationToken = pushToken;
            });
        } else {
            Debug.LogFormat("{0} {1} - {2}: UserManager instance is null", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
        }
    }
     /// <summary>
     /// On failure, the dialog's first button retries the whole sign-in, keeping the same callback.
     /// The second button continues as a guest: it shows a notice whose button runs the callback,
     /// so the chain goes on without Google Play.
     /// </summary>
     void GooglePlayGamesAuth(Action callback) {
        GoogleServiceManager.Instance.AuthenticateRequest((success) => {
            if (success) {
                AppMetrica.Instance.ReportEvent("Initialization Google Play Succes");
			    if(callback != null) {
                    callback();
			    }
            } else {
				UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("gpg-auth-error").ToUpper(),
                                                  LocalizationManager.GetTermTranslation("gpg-auth-error-description"),
                                                  LocalizationManager.GetTermTranslation("retry").ToUpper(),
                                                  LocalizationManager.GetTermTranslation("sign-in-as-guest").ToUpper(), () => {
                                                  GooglePlayGamesAuth(callback);
                }, () => {
                    AppMetrica.Instance.ReportEvent("Initialization Guest");
						UIGlobalDialogWindow.GlobalNotify(LocalizationManager.GetTermTranslation("logged-as-guest").ToUpper(),
						                                  LocalizationManager.GetTermTranslation("gpg-save-progress"),
						                                  LocalizationManager.GetTermTranslation("ok").ToUpper(), callback);
			        });
            }
        });
    }

    void Auth(Action callback) {
        // The first lambda handles errors; retrying calls Auth again with the original success
        // callback.
        BackendManager.ServerSideAuthentication((error) => {
            ApplicationManager.OnError(error, () => Auth(callback));
        }, callback);
    }

    void FetchStaticData(Action callback) {

        // Runs both fetches and calls callback only after each has called its next. If either
        // fails, the retry restarts FetchStaticData, so both fetches run again. The fetched data
        // is not used here.
        Corousync.WaitForComplete(callback, 
            (Action next) => { 
                BackendManager.FetchFullGameData(
                    (Exception ex) => { ApplicationManager.OnError(ex, () => { FetchStaticData(callback); }); }, 
                    (HttpFullGameData gameData) => { 
                        next(); } ); },
            (Action next) => { 
                BackendManager.FetchDescriptionData(
                    (Exception ex) => { ApplicationManager.OnError(ex, () => { FetchStaticData(callback); }); }, 
                    (HttpDescriptionData descriptionData) => {
                        next(); }); });
    }

    void ShowAlphaTestingInfo(Action callback) {
        UIGlobalDialogWindow.GlobalNotify(LocalizationManager.GetTermTranslation("alpha-label").ToUpper(),
                                          LocalizationManager.GetTermTranslation("alpha-text"),
                                          LocalizationManager.GetTermTranslation("i-understand").ToUpper(), callback);
    }

    void ShowUpdatedPrivacyPolicy(Action callback) {
        // Only the key's presence counts, not its value. Once StampPrivacyPolicy has run, the
        // window is never shown again on this device.
        if(PlayerPrefs.HasKey("PrivacyPolicy")) {
            callback();
            return;
        }

        UIPrivacyPolicyWindow.GlobalPrivacyPolicyNotify(callback);
    }

    void StampPrivacyPolicy() {
	    if(!PlayerPrefs.HasKey("PrivacyPolicy")) {
            PlayerPrefs.SetInt("PrivacyPolicy", 1);
            AppMetrica.Instance.ReportEvent("Stamp privacy policy");
        }
    }

    void ShowNotificationSettings(Action callback) {
        // A missing key reads as "false", so the settings window is shown until some other value
        // is stored under that key.
        if (PlayerPrefs.GetString("notification-settings", "false") == "false") {
            uiNotificationSettings.Show(callback);
        } else {
            if (callback != null) {
                callback();
            }
        }
    }

    void ConnectingToServer(Action callback)
    {
        // The client is set up with the backend auth from the earlier Auth step, so this must run
        // after that step has succeeded.
        BattlesClient.Instance.Init(BackendManager.auth);
        BattlesClient.Instance.Connect((bool connect) => {
            if (connect) {
                callback();
            } else {
                ApplicationManager.OnError(new Exception("battle client connection error"), 
                    () => ConnectingToServer(callback));
            }
        });
    }

    void LoadHangar ()
    {
        AppMetrica.Instance.ReportEvent("Loading hangar process");
		var label = LocalizationManager.GetTermTranslation("scene-loading");
        Corousync.StartTimer("hangar");
        ApplicationManager.Instance.LoadLevelAsync("hangar", (float progress) => {
			// Progress is shown as a whole percentage. Example: 0.456 × 100 = 45.6, and "F0"
			// formats it as "46".
			UIGlobalLoadingScreen.SetLoadingState(label + " <b>" + (progress * 100).ToString("F0") + "%</b>");
        }, (AsyncOperation asyncOperation) => {
            // Scene activation is allowed only after both the loading screen hides and the fade
            // completes.
            Corousync.WaitForComplete(() => {
                AppMetrica.Instance.ReportEvent("Loading hangar completed");
                Corousync.StopTimer("hangar");
                asyncOperation.allowSceneActivation = true;
            },
                (Action next) => UIGlobalLoadingScreen.HideScreen(1, next), 
                (Action next) => UIGlobalScreenFade.FadeTo(1, 1, next));
        });
    }
}
