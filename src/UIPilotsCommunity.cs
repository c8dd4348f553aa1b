/*
 * Drives a tabbed community window with five tabs, each a button paired with a container.
 * Selecting a tab runs Reset, which makes every button clickable again and fades all five
 * containers out. The callback then fades the chosen container in and clears m_tabBlock. Until
 * that happens, m_tabBlock makes further tab requests return early. Hangar statistics events fill
 * the pilots and weekly-top containers from data held in UserManager. Opening the window always
 * selects the pilots tab, and Escape or Hide fades the window out and resets the tabs.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPilotsCommunity : UIWindow
{
    /// <summary>
    /// Set by the first instance to wake and cleared only by that same instance in OnDestroy, so a
    /// second copy never replaces it.
    /// </summary>
    public static UIPilotsCommunity Instance { get; private set; }

    public Button squadButton;
    public Button friendsButton;
    public Button pilotsButton;
    public Button weeklyTopButton;
    public Button clansButton;

    public UIObject squadContainer;
    public UIObject friendsContainer;
    public UIObject pilotsContainer;
    public UIObject weeklyTopContainer;
    public UIObject clansContainer;

    /// <summary>
    /// True from the moment a tab is chosen until its container finishes fading in; if that fade's
    /// callback never runs, every ShowX method keeps returning early.
    /// </summary>
    private bool m_tabBlock = false;

    public override void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        base.Awake();

        // Every instance subscribes, not only the one stored in Instance; OnDestroy removes the
        // same handlers.
        Hangar.onGlobalTopBattleStatisticDataEvent += GlobalTopBattleStatisticData;
        Hangar.onWeeklyTopBattleStatisticDataEvent += WeeklyTopBattleStatisticData;
    }

    public void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }

        Hangar.onGlobalTopBattleStatisticDataEvent -= GlobalTopBattleStatisticData;
        Hangar.onWeeklyTopBattleStatisticDataEvent -= WeeklyTopBattleStatisticData;
    }

    /// <summary>
    /// The event argument is not read; the list comes from UserManager.Instance.userInfo.globalTop,
    /// converted with ToDisplayable.
    /// </summary>
    public void GlobalTopBattleStatisticData(HttpBattleStatisticTop data)
    {
        var uiStatistics = pilotsContainer.GetComponent<UIPilotsBattleStatystics>();

        uiStatistics.Init(ResourceLoader.Instance);
        uiStatistics.Display(UserManager.Instance.userInfo.globalTop.ToDisplayable());
    }

    /// <summary>
    /// Same as the global handler, but for the weekly container and userInfo.weeklyTop.
    /// </summary>
    public void WeeklyTopBattleStatisticData(HttpBattleStatisticTop data)
    {
        var uiStatistics = weeklyTopContainer.GetComponent<UIPilotsBattleStatystics>();

        uiStatistics.Init(ResourceLoader.Instance);
        uiStatistics.Display(UserManager.Instance.userInfo.weeklyTop.ToDisplayable());
    }

    /// <summary>
    /// Re-enables all five tab buttons at once, before any fade starts, so a caller that disables
    /// its own button after calling Reset keeps it disabled.
    /// </summary>
    public void Reset(Action callback)
    {
        squadButton.interactable = true;
        friendsButton.interactable = true;
        pilotsButton.interactable = true;
        weeklyTopButton.interactable = true;
        clansButton.interactable = true;

        // The first delegate only forwards the caller's callback, and a null callback is skipped.
        // Each later delegate fades one container to alpha 0 over 0.1 seconds and calls next when
        // that fade ends.
        Corousync.WaitForComplete(
            () =>
        {
            if (callback != null)
            {
                callback();
            }
        },
            next =>
        {
            squadContainer.Show(0f, 0.1f, () => { next(); });
        },
            next =>
        {
            friendsContainer.Show(0f, 0.1f, () => { next(); });
        },
            next =>
        {
            pilotsContainer.Show(0f, 0.1f, () => { next(); });
        },
            next =>
        {
            weeklyTopContainer.Show(0f, 0.1f, () => { next(); });
        },
            next =>
        {
            clansContainer.Show(0f, 0.1f, () => { next(); });
        });
    }

    /// <summary>
    /// Reports an AppMetrica analytics event before opening, so the event is sent only when the
    /// window is opened through this entry point.
    /// </summary>
    public void ShowPilotsCommunityFromHangar()
    {
        AppMetrica.Instance.ReportEvent("Show messages");

        Show();
    }

    public void ShowSquad()
    {
        if (m_tabBlock)
            return;

        AppMetrica.Instance.ReportEvent("Show squad");

        // Set before Reset so that a click arriving during the fades is ignored.
        m_tabBlock = true;

        // The squad container fades back in only from the Reset callback, and only that fade's
        // completion releases the tab lock.
        Reset(() =>
        {
            squadContainer.Show(1f, 0.1f, () =>
            {
                m_tabBlock = false;
            });
        });

        // Must come after Reset, because Reset would otherwise make this button clickable again.
        squadButton.interactable = false;
        // Passes a term key together with a localized title, body text and button label, and no
        // callback.
        UITutorialDialog.GlobalNotify(
            "tutorial-pilotscommunity-squad",
            LocalizationManager.GetTermTranslation("squad"),
            LocalizationManager.GetTermTranslation("tutorial-pilotscommunity-squad"),
            LocalizationManager.GetTermTranslation("ok"),
            null);
    }

    public void ShowFriends()
    {
        if (m_tabBlock)
            return;

        AppMetrica.Instance.ReportEvent("Show friend");

        // Same locking, reset and fade-in sequence as ShowSquad, applied to the friends tab.
        m_tabBlock = true;

        Reset(() =>
        {
            friendsContainer.Show(1f, 0.1f, () =>
            {
                m_tabBlock = false;
            });
        });

        friendsButton.interactable = false;
        UITutorialDialog.GlobalNotify(
            "tutorial-pilotscommunity-friends",
            LocalizationManager.GetTermTranslation("friends"),
            LocalizationManager.GetTermTranslation("tutorial-pilotscommunity-friends"),
            LocalizationManager.GetTermTranslation("ok"),
            null);
    }

    public void ShowPilots()
    {
        if (m_tabBlock)
            return;

        AppMetrica.Instance.ReportEvent("Show pilots");

        // Same sequence for the pilots tab, which is also the tab that Show opens by default.
        m_tabBlock = true;

        Reset(() =>
        {
            pilotsContainer.Show(1f, 0.1f, () =>
            {
                m_tabBlock = false;
            });
        });

        pilotsButton.interactable = false;
        UITutorialDialog.GlobalNotify(
            "tutorial-pilotscommunity-globaltop",
            LocalizationManager.GetTermTranslation("pilots"),
            LocalizationManager.GetTermTranslation("tutorial-pilotscommunity-globaltop"),
            LocalizationManager.GetTermTranslation("ok"),
            null);
    }

    public void ShowWeeklyTop()
    {
        if (m_tabBlock)
            return;

        AppMetrica.Instance.ReportEvent("Show weekly top");

        // Same sequence for the weekly-top tab.
        m_tabBlock = true;

        Reset(() =>
        {
            weeklyTopContainer.Show(1f, 0.1f, () =>
            {
                m_tabBlock = false;
            });
        });

        weeklyTopButton.interactable = false;
        UITutorialDialog.GlobalNotify(
            "tutorial-pilotscommunity-weeklytournament",
            LocalizationManager.GetTermTranslation("weekly-tournament"),
            LocalizationManager.GetTermTranslation("tutorial-pilotscommunity-weeklytournament"),
            LocalizationManager.GetTermTranslation("ok"),
            null);
    }

    public void ShowClans()
    {
        if (m_tabBlock)
            return;

        AppMetrica.Instance.ReportEvent("Show clans");

        // Same sequence for the clans tab.
        m_tabBlock = true;

        Reset(() =>
        {
            clansContainer.Show(1f, 0.1f, () =>
            {
                m_tabBlock = false;
            });
        });

        clansButton.interactable = false;
        UITutorialDialog.GlobalNotify(
            "tutorial-pilotscommunity-clans",
            LocalizationManager.GetTermTranslation("clans"),
            LocalizationManager.GetTermTranslation("tutorial-pilotscommunity-clans"),
            LocalizationManager.GetTermTranslation("ok"),
            null);
    }

    public override void Show()
    {
        // Fades the whole window to full opacity over 0.2 seconds, then selects the pilots tab. If
        // a tab change is still locked, ShowPilots returns without switching.
        Show(1f, 0.2f);
        ShowPilots();
    }

    public void Update()
    {
        // Escape is ignored while the window is closed.
        if (isOpen && Input.GetKeyDown(KeyCode.Escape))
        {
            Hide();
        }
    }

    public override void Show(float alpha, float time, Action callback)
    {
        base.Show(alpha, time, callback);
    }

    /// <summary>
    /// Fades the window out over 0.2 seconds and only then runs Reset with no callback, leaving
    /// every container hidden and every button clickable for the next opening.
    /// </summary>
    public void Hide()
    {
        Show(0f, 0.2f, () => { Reset(null); });
    }
}
