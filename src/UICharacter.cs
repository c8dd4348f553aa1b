/*
 * Drives a character window with three tabs, each pairing a button with a container faded through
 * UIObject.Show. A tab handler returns early while m_tabBlock is set. Otherwise it calls Reset,
 * which re-enables all buttons and fades every container out, and only afterwards fades the chosen
 * container in and clears the block. Show() opens the window on the main tab, and Escape or Hide
 * fades the window out and resets the tabs.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UICharacter : UIWindow {
    /// <summary>
    /// Кнопки.
    /// </summary>
    public Button mainButton, statisticsButton, achievementsButton;
    /// <summary>
    /// Контейнеры.
    /// </summary>
    public UIObject mainContainer, statisticsContainer, achievementsContainer;
    /// <summary>
    /// Блокировка.
    /// </summary>
    bool m_tabBlock = false;

    /// <summary>
    /// Сбрасывает вкладки.
    /// </summary>
    /// <param name="callback">Будет вызвано, когда все контейнеры будет скрыты.</param>
    public void Reset(System.Action callback) {
        mainButton.interactable = true;
        statisticsButton.interactable = true;
        achievementsButton.interactable = true;

        // The first lambda is the completion action. Each following lambda receives a next action
        // that it hands to Show as the fade's completion, so the callback is tied to the three
        // 0.1-second fades to alpha 0.
        Corousync.WaitForComplete(() => {
            if (callback != null)
                callback();
        }, (System.Action next) => {
            mainContainer.Show(0, 0.1f, next);
        }, (System.Action next) => {
            statisticsContainer.Show(0, 0.1f, next);
        }, (System.Action next) => {
            achievementsContainer.Show(0, 0.1f, next);
        });
    }

    /// <summary>
    /// Переход с ангара.
    /// </summary>
    public void ShowCharacterFormHangar() {
        AppMetrica.Instance.ReportEvent("Show character");
        Show();
    }

    /// <summary>
    /// Обработчик нажатия на кнопку.
    /// </summary>
    public void ShowMain() {
        if (m_tabBlock)
            return;

        AppMetrica.Instance.ReportEvent("Show Main");
        // Set before Reset and cleared only when the chosen container finishes fading in, so taps
        // on any tab during the transition return early instead of starting overlapping fades.
        m_tabBlock = true;

        Reset(() => {
            mainContainer.Show(1, 0.1f, () => {
                m_tabBlock = false;
            });
        });
        // Must come after the Reset call: Reset re-enables all three buttons synchronously, so
        // disabling the active tab's button earlier would be undone.
        mainButton.interactable = false;

        UITutorialDialog.GlobalNotify("tutorial-character-main", LocalizationManager.GetTermTranslation("character"), LocalizationManager.GetTermTranslation("tutorial-character-main"), LocalizationManager.GetTermTranslation("ok"), null);
    }

    /// <summary>
    /// Обработчик нажатия на кнопку.
    /// </summary>
    public void ShowStatistics() {
        if (m_tabBlock)
            return;

        AppMetrica.Instance.ReportEvent("Show statistics");
        m_tabBlock = true;

        Reset(() => {
            statisticsContainer.Show(1, 0.1f, () => {
                m_tabBlock = false;
            });
        });

        statisticsButton.interactable = false;

        // Besides the tab tutorial, one of this dialog's callbacks opens a second notice about the
        // weekly tournament; the other callback is null.
        UITutorialDialog.GlobalDialog("tutorial-character-stats", LocalizationManager.GetTermTranslation("statistics"), LocalizationManager.GetTermTranslation("tutorial-character-stats"), LocalizationManager.GetTermTranslation("about-weekly-tournament"), LocalizationManager.GetTermTranslation("ok"), () => {
            UIGlobalDialogWindow.GlobalNotify(LocalizationManager.GetTermTranslation("weekly-tournament"), LocalizationManager.GetTermTranslation("tutorial-pilotscommunity-weeklytournament"), LocalizationManager.GetTermTranslation("ok"), null);
        }, null);
    }

    /// <summary>
    /// Обработчик нажатия на кнопку.
    /// </summary>
    public void ShowAchievements() {
        if (m_tabBlock)
            return;

        AppMetrica.Instance.ReportEvent("Show achivements");
        m_tabBlock = true;

        Reset(() => {
            achievementsContainer.Show(1, 0.1f, () => {
                m_tabBlock = false;
            });
        });
        achievementsButton.interactable = false;

        UITutorialDialog.GlobalNotify("tutorial-character-achievements", LocalizationManager.GetTermTranslation("achievements"), LocalizationManager.GetTermTranslation("tutorial-character-achievements"), LocalizationManager.GetTermTranslation("ok"), null);
    }


    public override void Show() {
        Show(1, 0.2f);
        // If a tab switch is still in progress, m_tabBlock makes ShowMain return without changing
        // tabs while the window still fades in.
        ShowMain();
    }

    public void Update() {
        if (isOpen && Input.GetKeyDown(KeyCode.Escape))
            Hide();
    }

    public override void Show(float alpha, float time, System.Action callback) {
        base.Show(alpha, time, callback);
    }

    public void Hide() {
        // Reset runs only after the window has faded out, leaving the containers hidden and all
        // buttons re-enabled for the next opening.
        Show(0, 0.2f, () => {
            Reset(null);
        });
    }
}
