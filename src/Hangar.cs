/*
 * Loads the player's hangar data from the backend and broadcasts each piece through static events
 * that UI code subscribes to. The first load in a process, or one forced by forceFullData, fetches
 * every data set through a Corousync.WaitForComplete chain. Later loads wait, refetch only the
 * character and replay the rest from UserManager.Instance.userInfo. Shipsets, battle notifications
 * and outfitting have their own narrower refreshes. Each fetch error is passed to
 * ApplicationManager.OnError with an action that repeats the request. The processing overlay is
 * shown with 1 before the work and with 0 after it, and the completion handlers run from that
 * second Show call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using I2.Loc;

public class Hangar : MonoBehaviour 
{
    /// <summary>
    /// Seconds the character refresh waits on every hangar load after the first one in the process.
    /// </summary>
    public const float NON_FIRST_DELAY = 3.0f;

    /// <summary>
    /// Each event carries a backend result or a wrapper rebuilt from UserManager.Instance.userInfo.
    /// Every raise is null-checked because an event with no subscribers is null.
    /// </summary>
    public static event Action<HttpCharacter> onCharacterDataEvent;
    public static event Action<HttpBattles> onBattlesDataEvent;
    public static event Action<HttpBattleStatistic> onBattleStatisticDataEvent;
    public static event Action<HttpBattleStatistic> onWeeklyBattleStatisticDataEvent;
    public static event Action<HttpBattleStatisticTop> onGlobalTopBattleStatisticDataEvent;
    public static event Action<HttpBattleStatisticTop> onWeeklyTopBattleStatisticDataEvent;
    public static event Action<HttpTransactions> onTransactionsDataEvent;
    public static event Action<HttpShipsets> onShipsetsDataEvent;
    /// <summary>
    /// Raised after the caller's own callback, from the closing Show callback of each refresh path
    /// except UpdateForOutfitting.
    /// </summary>
    public static event Action onDataProcessComplete;
    
    /// <summary>
    /// The non-first UpdateHangarInfo path needs this instance, because it starts its coroutine on
    /// it.
    /// </summary>
    private static Hangar m_instance;
    /// <summary>
    /// Static, so it survives scene reloads: only the first UpdateHangarInfo in the process takes
    /// the full-fetch path, unless forceFullData is passed.
    /// </summary>
    private static bool isFirstLaunch = true;

    public void Awake()
    {
        // The first Hangar to wake wins; a later one does not replace it.
        if (m_instance == null)
        {
            m_instance = this;
        }
    }

    public void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
            // Removing the handler keeps the static BattlesClient event from holding a delegate to
            // a destroyed component.
            BattlesClient.connectEvent -= OnConnect;
        }
    }

    public void Start()
    {
        UIGlobalScreenFade.FadeTo(0);

        // A server build skips the connection setup and the data load.
        if (ApplicationManager.Instance.isServer)
        {
            return;
        }

        // The handler is in place before the connect call below, so OnConnect sees that call's
        // outcome.
        BattlesClient.connectEvent += OnConnect;

        if (!BattlesClient.Instance.Connected)
        {
            BattlesClient.Instance.Connect();
        }

        // The first entry in the process passes 0. A later Start passes NON_FIRST_DELAY, so the
        // character refetch waits 3 seconds.
        UpdateHangarInfo(isFirstLaunch ? 0 : NON_FIRST_DELAY);
    }
    
    public static void UpdateHangarInfo(float delay = 0)
    {
        UpdateHangarInfo(null, delay);
    }

    public static void UpdateHangarInfo(Action callback, float delay = 0, bool forceFullData = false)
    {
        // isFirstLaunch is cleared before the fetch, so a later call takes the short path even
        // while this one is still retrying inside GetFullCharacterData. The delay argument is not
        // used on this path.
        if (isFirstLaunch || forceFullData)
        {
            isFirstLaunch = false;
            
            UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1, 0.1f);

            GetFullCharacterData(() => 
            {
                // The displayed ship is rebuilt from the current ship set once the full chain
                // reaches its completion lambda.
                HangarShipBuilder.ChangeShip(UserManager.Instance.GetCurrentShipSet());

                UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0, 0.5f, () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }

                    if (onDataProcessComplete != null)
                    {
                        onDataProcessComplete();
                    }
                });
            });
        }
        else
        {
            // The ship is rebuilt from the cached ship set before the refetch. m_instance must be
            // set here, since the coroutine runs on it.
            HangarShipBuilder.ChangeShip(UserManager.Instance.GetCurrentShipSet());
            m_instance.StartCoroutine(m_instance.DelayedUpdateData(callback, delay));
        }
    }

    /// <summary>
    /// Waits delay seconds when positive and fetches only the character. It then raises every other
    /// event from data already held in UserManager.Instance.userInfo, so battles, statistics, tops
    /// and shipsets are not refetched. Transactions are not raised on this path.
    /// </summary>
    public IEnumerator DelayedUpdateData(Action callback, float delay = 0)
    {
        UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1, 0.1f);

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // onCharacterDataEvent fires twice on this path: once inside FetchCharacter with the
        // backend result, and once below with an HttpCharacter built from userInfo.
        FetchCharacter(() => 
        {
            UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0, 0.5f, () => 
            {
                if (onCharacterDataEvent != null)
                {
                    onCharacterDataEvent(new HttpCharacter(UserManager.Instance.userInfo));
                }

                if (onBattleStatisticDataEvent != null)
                {
                    onBattleStatisticDataEvent(UserManager.Instance.userInfo.battleStatistic);
                }

                if (onWeeklyBattleStatisticDataEvent != null)
                {
                    onWeeklyBattleStatisticDataEvent(UserManager.Instance.userInfo.weeklyBattleStatistic);
                }

                if (onGlobalTopBattleStatisticDataEvent != null)
                {
                    onGlobalTopBattleStatisticDataEvent(UserManager.Instance.userInfo.globalTop);
                }

                if (onWeeklyTopBattleStatisticDataEvent != null)
                {
                    onWeeklyTopBattleStatisticDataEvent(UserManager.Instance.userInfo.weeklyTop);
                }

                if (onShipsetsDataEvent != null)
                {
                    onShipsetsDataEvent(new HttpShipsets(UserManager.Instance.userInfo.shipSets));
                }

                if (onBattlesDataEvent != null)
                {
                    onBattlesDataEvent(new HttpBattles(UserManager.Instance.userInfo.battles));
                }

                if (callback != null)
                {
                    callback();
                }

                if (onDataProcessComplete != null)
                {
                    onDataProcessComplete();
                }
            });
        });
    }

    /// <summary>
    /// Refetches the character and shipsets, then closes the overlay and runs callback, followed by
    /// onDataProcessComplete.
    /// </summary>
    public static void UpdateForShipset(Action callback)
    {
        GetShipsetData(() => 
        {
            UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0, 0.5f, () =>
            {
                if (callback != null)
                {
                    callback();
                }

                if (onDataProcessComplete != null)
                {
                    onDataProcessComplete();
                }
            });
        });
    }

    /// <summary>
    /// Refetches battles, character and battle statistic, rebuilds the ship, then finishes the same
    /// way as the other refresh paths.
    /// </summary>
    public static void UpdateForBattleNotification(Action callback)
    {
        GetBattleNotificationData(() => 
        {
            HangarShipBuilder.ChangeShip(UserManager.Instance.GetCurrentShipSet());

            UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0, 0.5f, () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }

                    if (onDataProcessComplete != null)
                    {
                        onDataProcessComplete();
                    }
                });
            });
    }

    /// <summary>
    /// Makes no backend call: it rebuilds the ship and re-raises the character event from userInfo,
    /// so it suits changes already held locally. It does not raise onDataProcessComplete.
    /// </summary>
    public static void UpdateForOutfitting(Action callback)
    {
        HangarShipBuilder.ChangeShip(UserManager.Instance.GetCurrentShipSet());

        UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0, 0.5f, () =>
        {
            if (onCharacterDataEvent != null) 
            {
                onCharacterDataEvent(new HttpCharacter(UserManager.Instance.userInfo));
            }

            if (callback != null)
            {
                callback();
            }
        });
    }
    
    /// <summary>
    /// On disconnect the reconnecting overlay is shown and the connect call is made from its
    /// completion callback. On connect the overlay is closed only while the active scene is named
    /// "hangar".
    /// </summary>
    public void OnConnect(bool connect)
    {
        if (!connect)
        {
            UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("reconnecting"), 1, 1, () => 
            {
                BattlesClient.Instance.Connect();
            });
        }
        else if (SceneManager.GetActiveScene().name == "hangar")
        {
            UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("reconnecting"), 0);
        }
    }

    /// <summary>
    /// The first lambda passed to Corousync.WaitForComplete fetches battles and then calls
    /// callback. Each lambda after it fetches one data set, raises that set's event and calls next.
    /// Any error gives ApplicationManager.OnError a retry that restarts this whole method, so
    /// events for data fetched before the failure are raised again.
    /// </summary>
    private static void GetFullCharacterData(Action callback)
    {
        Corousync.WaitForComplete(() =>
        {
            BackendManager.FetchBattles((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            },
            (battles) =>
            {
                if (onBattlesDataEvent != null)
                {
                    onBattlesDataEvent(battles);
                }

                // This is the only place the caller's continuation is reached in this chain, and
                // it runs only after battles have arrived.
                if (callback != null)
                {
                    callback();
                }
            });
        },
        (next) =>
        {
            BackendManager.FetchCharacter((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            },
            (character) =>
            {
                if (onCharacterDataEvent != null)
                {
                    onCharacterDataEvent(character);
                }

                next();
            });
        },
        (next) =>
        {
            BackendManager.FetchBattleStatistic((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            },
            (battleStatistic) =>
            {
                if (onBattleStatisticDataEvent != null)
                {
                    onBattleStatisticDataEvent(battleStatistic);
                }

                next();
            });
        },
        (next) =>
        {
            BackendManager.FetchWeeklyBattleStatistic((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            },
            (battleStatistic) =>
            {
                if (onWeeklyBattleStatisticDataEvent != null)
                {
                    onWeeklyBattleStatisticDataEvent(battleStatistic);
                }

                next();
            });
        },
        (next) =>
        {
            BackendManager.FetchGlobalBattleStatisticTop((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            },
            (battleStatistic) =>
            {
                if (onGlobalTopBattleStatisticDataEvent != null)
                {
                    onGlobalTopBattleStatisticDataEvent(battleStatistic);
                }

                next();
            });
        },
        (next) =>
        {
            BackendManager.FetchWeeklyBattleStatisticTop((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            },
            (battleStatistic) =>
            {
                if (onWeeklyTopBattleStatisticDataEvent != null)
                {
                    onWeeklyTopBattleStatisticDataEvent(battleStatistic);
                }

                next();
            });
        },
        (next) =>
        {
            BackendManager.FetchShipsets((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            },
            (shipsets) =>
            {
                if (onShipsetsDataEvent != null)
                {
                    onShipsetsDataEvent(shipsets);
                }

                next();
            });
        },
        (next) =>
        {
            BackendManager.FetchTransactions((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            },
            (transactions) =>
            {
                if (onTransactionsDataEvent != null)
                {
                    onTransactionsDataEvent(transactions);
                }

                next();
            });
        });
    }

    /// <summary>
    /// Here callback itself is the first argument to WaitForComplete, and the two steps refetch the
    /// character and the shipsets.
    /// </summary>
    private static void GetShipsetData(Action callback)
    {
        Corousync.WaitForComplete(callback,
            (next) =>
            {
                BackendManager.FetchCharacter((ex) =>
                {
                    ApplicationManager.OnError(ex, () =>
                    {
                        GetFullCharacterData(callback);
                    });
                },
                (character) =>
                {
                    if (onCharacterDataEvent != null)
                    {
                        onCharacterDataEvent(character);
                    }

                    next();
                });
            },
            (next) =>
            {
                BackendManager.FetchShipsets((ex) =>
                {
                    ApplicationManager.OnError(ex, () =>
                    {
                        GetFullCharacterData(callback);
                    });
                },
                (shipsets) =>
                {
                    if (onShipsetsDataEvent != null)
                    {
                        onShipsetsDataEvent(shipsets);
                    }

                    next();
                });
            }
        );
    }

    /// <summary>
    /// Follows the GetFullCharacterData pattern, narrowed to battles, character and battle
    /// statistic. Battles are raised in the first lambda just before callback.
    /// </summary>
    private static void GetBattleNotificationData(Action callback)
    {
        Corousync.WaitForComplete(() =>
        {
            BackendManager.FetchBattles((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            },
            (battles) =>
            {
                if (onBattlesDataEvent != null)
                {
                    onBattlesDataEvent(battles);
                }

                if (callback != null)
                {
                    callback();
                }
            });
        },
        (next) =>
        {
            BackendManager.FetchCharacter((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            },
            (character) =>
            {
                if (onCharacterDataEvent != null)
                {
                    onCharacterDataEvent(character);
                }

                next();
            });
        },
        (next) =>
        {
            BackendManager.FetchBattleStatistic((ex) =>
            {
                ApplicationManager.OnError(ex, () =>
                {
                    GetFullCharacterData(callback);
                });
            },
            (battleStatistic) =>
            {
                if (onBattleStatisticDataEvent != null)
                {
                    onBattleStatisticDataEvent(battleStatistic);
                }

                next();
            });
        });
    }

    /// <summary>
    /// Fetches one data set, raises its event and then calls callback, which has no null check and
    /// must not be null. On failure, OnError gets a retry that calls this method again with the
    /// same callback, so callback runs only after a successful fetch.
    /// </summary>
    public static void FetchCharacter(Action callback)
    {
        BackendManager.FetchCharacter((ex) =>
        {
            ApplicationManager.OnError(ex, () =>
            {
                FetchCharacter(callback);
            });
        },
        (character) =>
        {
            if (onCharacterDataEvent != null)
            {
                onCharacterDataEvent(character);
            }

            callback();
        });
    }

    /// <summary>
    /// Same shape as FetchCharacter, for the battles list.
    /// </summary>
    public static void FetchBattles(Action callback)
    {
        BackendManager.FetchBattles((ex) =>
        {
            ApplicationManager.OnError(ex, () =>
            {
                FetchBattles(callback);
            });
        },
        (battles) =>
        {
            if (onBattlesDataEvent != null)
            {
                onBattlesDataEvent(battles);
            }

            callback();
        });
    }

    public static void FetchBattleStatistic(Action callback)
    {
        BackendManager.FetchBattleStatistic((ex) =>
        {
            ApplicationManager.OnError(ex, () =>
            {
                FetchBattleStatistic(callback);
            });
        },
        (battleStatistic) =>
        {
            if (onBattleStatisticDataEvent != null)
            {
                onBattleStatisticDataEvent(battleStatistic);
            }

            callback();
        });
    }

    /// <summary>
    /// Transactions are raised only here and in the full-data chain.
    /// </summary>
    public static void FetchTransactions(Action callback)
    {
        BackendManager.FetchTransactions((ex) =>
        {
            ApplicationManager.OnError(ex, () =>
            {
                FetchTransactions(callback);
            });
        },
        (transactions) =>
        {
            if (onTransactionsDataEvent != null)
            {
                onTransactionsDataEvent(transactions);
            }

            callback();
        });
    }

    public static void FetchShipsets(Action callback)
    {
        BackendManager.FetchShipsets((ex) =>
        {
            ApplicationManager.OnError(ex, () =>
            {
                FetchShipsets(callback);
            });
        },
        (shipsets) =>
        {
            if (onShipsetsDataEvent != null)
            {
                onShipsetsDataEvent(shipsets);
            }

            callback();
        });
    }
}
