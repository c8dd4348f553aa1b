/*
 * Runs the matchmaking search window. Search checks the current ship set, starts a named timer and
 * the network game, and fades the window in. Cancel fades it out, stops the timer and leaves the
 * battles client. Counts from BattlesClient status messages go into labels wrapped in a rich-text
 * color tag built from the color field, and Update shows the elapsed search time.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIGameSearchWindow : UIWindow {
    public static UIGameSearchWindow Instance;
    public UIDynamicDescriptionLoader rankLabel, playersOnlineLabel, battlesOnlineLabel, playersInBattlesLabel, playersInQeueLabel;
    public Text timerLabel;

    float searchStartTime;

    public string color;

    public override void Awake() {
        base.Awake();

        if (Instance == null) {
            Instance = this;
        }
    }

    public void Start() {
        BattlesClient.statusEvent += OnBattlesStatusMessage;
    }

    public void OnDestroy() {
        BattlesClient.statusEvent -= OnBattlesStatusMessage;

        if (Instance == this) {
            Instance = null;
        }
    }

    public void OnBattlesStatusMessage(BattlesStatusMessage message) {
        playersOnlineLabel.SetValue(string.Format("<color={0}>{1}</color>", color, message.playersOnline));
        battlesOnlineLabel.SetValue(string.Format("<color={0}>{1}</color>", color, message.battlesOnline));
        playersInBattlesLabel.SetValue(string.Format("<color={0}>{1}</color>", color, message.playersInBattles));
        playersInQeueLabel.SetValue(string.Format("<color={0}>{1}</color>", color, message.playersInQueue));
    }

    public void Search() {
        // When the current ship set's ship id equals this fixed id, a notice is shown and no
        // search starts.
        if (UserManager.Instance.userInfo.GetShipSet(UserManager.Instance.userInfo.currentShipSetId).shipId == "57bd489b595141bc305cf5a7") {
            UIGlobalDialogWindow.GlobalNotify(LocalizationManager.GetTermTranslation("ship is not selected").ToUpper(), LocalizationManager.GetTermTranslation("ship is not selected description"), LocalizationManager.GetTermTranslation("ok").ToUpper(), null);
            return;
        }

        AppMetrica.Instance.ReportEvent("Show game seraching");
        Corousync.StartTimer("gameSearching");
        rankLabel.SetValue(string.Format("<color={0}>{1}</color>", color, LocalizationManager.GetTermTranslation("rank").ToUpper() + " " + UserManager.Instance.userInfo.GetCurrentShipSet().GetRank().name));

        // Recorded before the window opens so the timer in Update counts from this moment.
        searchStartTime = Time.time;

        GameNetworking.Instance.StartNetworkGame();

        Show();
    }

    public void Cancel() {
        Cancel(false);
    }

    public void Cancel(bool force) {
        // A non-forced cancel, including the Escape key, is ignored while a battle server
        // connection request is pending; only Cancel(true) proceeds then.
        if (!force && GameNetworking.Instance.battleServerConnectionRequest)
            return;

        Show(0);
        Corousync.StopTimer("gameSearching");

        BattlesClient.Instance.Leave();
    }

    public void Update() {
        if (isOpen) {
            // Elapsed seconds are split into minutes and a two-digit second count: 125.4 seconds
            // gives 2 and 5, shown as 2:05.
            int minutes = (int)((Time.time - searchStartTime) / 60);
            int seconds = (int)((Time.time - searchStartTime) % 60);

            timerLabel.text = string.Format("{0}:{1}", minutes.ToString(), seconds.ToString("D2"));

            if (Input.GetKeyDown(KeyCode.Escape))
                Cancel();
        }
        
    }
}
