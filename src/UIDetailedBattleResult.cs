/*
 * Shows a detailed result for one battle and dispatches work queued in
 * ApplicationManager.scheduledTasks. When Hangar reports its data processed, queued tasks run
 * after a processing overlay and a hangar refresh. A battle id opens this window for that battle,
 * store keys pass the stored purchase event to StoreManager, and the weekly tournament key opens
 * the pilots community's weekly top. Open fills the result labels and two reward tiers whose
 * colors and buttons follow the user's premium flag and the battle's bonus flag. GetBonus shows an
 * ad, and HandleAdsShowResult then requests the battle bonus and reopens the window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIDetailedBattleResult : UIWindow {
    public static UIDetailedBattleResult Instance { get; private set;}

    public GameObject victoryLabel, defeatLabel;
    public Text pilotLabel, dateLabel, durationLabel, shipsDestroyedLabel, shipsLostLabel, efficiencyLabel;
    public Color standardTextColor, advancedTextColor, deactivatedTextColor;
    public Text standardLabel, standardExpLabel, standardCRLabel;
    public Text advancedLabel, advancedExpLabel, advancedCRLabel;
    public GameObject standardBackground, advancedBackground;
    public Button standardBonusButton, advancedBonusButton, activateAdvancedButton;
    public RectTransform standartButtonBlick, advancedButtonBlick;

    private HttpBattle m_currentBattle;

    public override void Awake() {
        if (Instance == null)
            Instance = this;

        Hangar.onDataProcessComplete += OnDataProcessComplete;

        base.Awake();
    }

    public void OnDestroy() {
        if (Instance == this)
            Instance = null;

        Hangar.onDataProcessComplete -= OnDataProcessComplete;
    }

    public void OnDataProcessComplete() {
        // With an empty queue nothing happens, so the overlay and hangar refresh run only when
        // there is work.
        if (ApplicationManager.Instance.scheduledTasks.Count > 0) {
            UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1, 0.5f, () => { 
                Hangar.UpdateForBattleNotification(() => {

                    Debug.Log("Sheduled tasks count " + ApplicationManager.Instance.scheduledTasks.Count);

                    foreach (var task in ApplicationManager.Instance.scheduledTasks) {
                        switch(task.Key) {
                        case "battleId":
                            // Uses the static Instance, not this object, and turns the stored
                            // value into a string to look up the battle.
                            Instance.Open(UserManager.Instance.userInfo.GetBattle(task.Value.ToString()));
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
                            // The value stored under these keys must be a PurchaseEventArgs; any
                            // other type makes the cast throw InvalidCastException. Keys not
                            // listed in this switch are ignored.
                            StoreManager.Instance.CheckPurchase((UnityEngine.Purchasing.PurchaseEventArgs)task.Value);
                            break;
                        case "weeklyTournament":
                            if (UIPilotsCommunity.Instance != null) {
                                UIPilotsCommunity.Instance.Show(1, 0.2f, () => { 
                                    UIPilotsCommunity.Instance.ShowWeeklyTop();
                                });
                            }
                            break;
                        }
                    }

                    // The queue is replaced with an empty dictionary after dispatch, so each task
                    // is handled once per processing pass.
                    ApplicationManager.Instance.scheduledTasks = new Dictionary<string, object>();
                });
            });
        }
    }

    public void Open(HttpBattle battle) {
        m_currentBattle = battle;

        victoryLabel.SetActive(battle.win);
        defeatLabel.SetActive(!battle.win);

        pilotLabel.text = UserManager.Instance.userInfo.name;
        dateLabel.text = DateTime.Parse(battle.date).ToString("HH:mm:ss dd.MM.yyyy");
        durationLabel.text = "0:00";
        shipsDestroyedLabel.text = battle.kills.ToString();
        shipsLostLabel.text = battle.deaths.ToString();

        float eff = 0;
        // Avoids dividing by zero when the battle had no kills and no deaths; efficiency is then
        // 0%.
        if (battle.deaths == 0 && battle.kills == 0) {
            eff = 0;
        }
        else {
            // Share of kills among kills plus deaths, in percent: 3 kills and 1 death give 75,
            // shown as 75% and colored three quarters of the way from red to green.
            eff = (float)battle.kills / (battle.kills + battle.deaths) * 100;
        }

        efficiencyLabel.text = System.Math.Round(eff, 1).ToString() + "%";
        efficiencyLabel.color = Color.Lerp(Color.red, Color.green, eff * 0.01f);

        // The standard tier is the base reward, multiplied by 1.5 when the bonus was taken, and
        // the advanced tier adds another half of the base. With 100 base exp, the tiers show 100
        // and 150 without the bonus, or 150 and 200 with it; fractions are truncated.
        int exp = battle.bonus ? (int)(battle.exp * 1.5f) : battle.exp;
        int credits = battle.bonus ? (int)(battle.credits * 1.5f) : battle.credits;

        standardExpLabel.text = "+ " + exp.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " EXP";
        standardCRLabel.text = "+ " + credits.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR";

        exp += (int)(battle.exp * 0.5f);
        credits += (int)(battle.credits * 0.5f);

        advancedExpLabel.text = "+ " + exp.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " EXP";
        advancedCRLabel.text = "+ " + credits.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR";
        
        // A premium user sees the standard tier in the deactivated color and the advanced tier
        // highlighted; a non-premium user sees the reverse.
        standardLabel.color = UserManager.Instance.userInfo.premium ? deactivatedTextColor : standardTextColor;
        standardExpLabel.color = UserManager.Instance.userInfo.premium ? deactivatedTextColor : standardTextColor;
        standardCRLabel.color = UserManager.Instance.userInfo.premium ? deactivatedTextColor : standardTextColor;
        advancedLabel.color = UserManager.Instance.userInfo.premium ? advancedTextColor : deactivatedTextColor;
        advancedExpLabel.color = UserManager.Instance.userInfo.premium ? advancedTextColor : deactivatedTextColor;
        advancedCRLabel.color = UserManager.Instance.userInfo.premium ? advancedTextColor : deactivatedTextColor;

        standardBackground.SetActive(UserManager.Instance.userInfo.premium ? false : true);
        advancedBackground.SetActive(UserManager.Instance.userInfo.premium ? true : false);

        standardBonusButton.gameObject.SetActive(UserManager.Instance.userInfo.premium ? false : true);
        // Once the bonus was taken, the bonus buttons stop being interactive and their highlight
        // objects are hidden.
        standardBonusButton.interactable = battle.bonus ? false : true;
        standartButtonBlick.gameObject.SetActive(battle.bonus ? false : true);

        activateAdvancedButton.gameObject.SetActive(UserManager.Instance.userInfo.premium ? false : true);
        advancedBonusButton.gameObject.SetActive(UserManager.Instance.userInfo.premium ? true : false);
        advancedBonusButton.interactable = battle.bonus ? false : true;
        advancedButtonBlick.gameObject.SetActive(battle.bonus ? false : true);

        Show();
    }

    public void Share() {
        ShowAlphaNotAvailable();
    }

    public void GetBonus() {
        // The ad is requested from the overlay's show callback, and HandleAdsShowResult receives
        // the outcome.
        UIGlobalOverlayProcessing.Show(1, () => {
            AdsController.Instance.ShowAds(HandleAdsShowResult, true);
        });
    }

    public void HandleAdsShowResult(bool success) {
        BackendManager.GetBattleBonus(m_currentBattle._id, new Action<Exception>((ex) => {
            // The exception message is used as a localization term. Cancel hides the overlay, and
            // retry calls this method again with the same flag.
            UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(ex.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(), () => {
                UIGlobalOverlayProcessing.Show(0, null);
            }, () => {
                HandleAdsShowResult(success);
            });
        }),new Action<HttpBattle>((battle) => {
            // On success, the user info gets 30% of the returned battle's credits and 3% of its
            // exp, truncated: 1000 credits and 500 exp add 300 and 15. The battle is stored and
            // the hangar refreshed before Open redraws the window.
            int credits = (int)(battle.credits * 0.3f);
            int exp = (int)(battle.exp * 0.03f);

            UserManager.Instance.userInfo.credits += credits;
            UserManager.Instance.userInfo.exp += exp;
            UserManager.Instance.userInfo.SetBattle(battle);

            Hangar.UpdateHangarInfo(() => {
                Open(battle);
                UIGlobalOverlayProcessing.Show(0, null);
            }, 0 , false);
        }));

        if (success == false) {

            UIGlobalDialogWindow.GlobalNotify(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation("ads-error"), LocalizationManager.GetTermTranslation("ok").ToUpper(), () => {
                UIGlobalOverlayProcessing.Show(0, null);
            });
        }
    }

    public void ActivateAdvancedLicense() {
        ShowAlphaNotAvailable();
    }

    public void ShowAlphaNotAvailable() {
        UIGlobalDialogWindow.GlobalNotify(LocalizationManager.GetTermTranslation("alpha-not-available").ToUpper(), LocalizationManager.GetTermTranslation("we-are-working"), LocalizationManager.GetTermTranslation("ok").ToUpper(), null);
    }
}
