/*
 * Runs the hangar scene's start-up on the client. A Corousync.Waterfall shows a loader, fetches
 * the full character data, selects the current ship set and then runs queued tasks, setting
 * isLoaded at the end. Each waterfall step calls its callback to pass control to the next, so a
 * step that never calls it leaves the later steps unrun. It also reconnects whenever BattlesClient
 * reports a disconnect.
 */
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class HangarManager : MonoBehaviour
{
    public static HangarManager Instance { get; private set; }
    public bool isLoaded { get; private set; }

    public HangarShipManager hangarShipManager;
    Coroutine m_reconnectCoroutine;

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
        // The handler is removed on every destroy, whichever instance was registered.
        BattlesClient.connectEvent -= OnConnect;
    }

    public void Start()
    {
        if (ApplicationManager.Instance.isServer)
        {
            return;
        }
        GameNetworking.Instance.selfServer = false;

        BattlesClient.connectEvent += OnConnect;

        Corousync.Waterfall(

            (callback) =>
            {
                UIMainMenuController.Instance.fade.Hide();
                // The loader's completion callback advances the waterfall, so the fetch starts
                // only once the notification is up.
                UIMainMenuController.Instance.notification.ShowLoaderNotification(LocalizationManager.GetTermTranslation("hangar-data-processing")
                , callback);
            },
            (callback) => 
            {
                BackendManager.FetchFullCharacterData(
                    (ex) =>
                    {
                        // On failure callback is not called, so the waterfall stops here. The
                        // exception message is used as a localization term, and pressing ok hides
                        // the notice and moves the menu to the PilotOffline state.
                        UIMainMenuController.Instance.notification.ShowFullNotification(LocalizationManager.GetTermTranslation(ex.Message), string.Empty, string.Empty, null,
                        LocalizationManager.GetTermTranslation("ok"), "ok", (submitButtonParams) => 
                        {
                            UIMainMenuController.Instance.notification.Hide();
                            UIMainMenuController.Instance.OnMenuStateChange(((int)MainMenuState.PilotOffline).ToString());
                        });
                    },
                    (fullCharacter) =>
                    {
                        UIMainMenuController.Instance.OnUserInfoUpdate(UserManager.Instance.userInfo);
                        UIMainMenuController.Instance.notification.Hide();
                        callback();
                    });
            },
            (callback) =>
            {
                // Selects the ship set that userInfo marks as current, by its _id, and continues
                // when the selection reports back.
                UserManager.Instance.SelectShipSet(UserManager.Instance.userInfo.GetCurrentShipSet()._id, callback);
            },
            (callback) =>
            {
            },
            (callback) =>
            {
                CheckHangarTasks();
                isLoaded = true;
                callback();
            }
        );
    }

    public void CheckHangarTasks()
    {
        UIMainMenuController.Instance.OnMenuStateChange(((int)MainMenuState.GettingIntoBattle).ToString());
        Debug.Log("Sheduled tasks count " + ApplicationManager.Instance.scheduledTasks.Count);
        // Each entry is handled by its key. "battleId" opens battle info for the value as a
        // string. The listed purchase ids cast the value to PurchaseEventArgs, which throws if it
        // holds another type. "weeklyTournament" acts only if a UIPilotsCommunity exists, and any
        // other key is ignored.
        foreach (var task in ApplicationManager.Instance.scheduledTasks)
        {
            Debug.Log(task.Key);
            switch (task.Key)
            {
                case "battleId":
                    UIMainMenuController.Instance.OnBattleInfoButton(task.Value.ToString());
                    break;
                case "540cry":
                case "1400cry":
                case "2900cry":
                case "6075cry":
                case "16000cry":
                case "34000cry":
                case "offer_1":
                case "offer_1_2":
                case "offer_1_3":
                case "offer_2":
                case "offer_new_year":
                case "offer_viper":
                case "offer_predator":
                case "offer_scout":
                    StoreManager.Instance.CheckPurchase((PurchaseEventArgs)task.Value);
                    break;
                case "weeklyTournament":
                    if (UIPilotsCommunity.Instance != null)
                    {
                        UIPilotsCommunity.Instance.ShowWeeklyTop();
                    }
                    break;
                default: break;
            }            
        }
        // The dictionary is replaced after the loop rather than cleared inside it, because
        // changing a Dictionary while enumerating it throws; this way each queued task runs once.
        ApplicationManager.Instance.scheduledTasks = new Dictionary<string, object>();
    }

    public void OnConnect(bool connect)
    {
        if (!connect)
        {
            // Unlike Hangar.OnConnect, this reconnects at once, with no overlay.
            BattlesClient.Instance.Connect();
        }
        else if (SceneManager.GetActiveScene().name == "hangar")
        {
            UINotification.Instance.Hide();
        }
    }
    

    public void StartNetworkGame()
    {
        GameNetworking.Instance.StartNetworkGame();
    }
}
