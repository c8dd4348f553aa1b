/*
 * Drives the hangar outfitting screen through four modes (shipset list, ship list, module slots,
 * single-module list), plus a viewer state that hides the panels and orbits the camera. Most
 * screen changes fade the window out, reload itemInfo and itemsList while it is hidden, then fade
 * back in. Purchases, sales and shipset changes show a processing overlay and call the backend,
 * with a cancel-or-retry dialog on error. On success they refetch hangar data and reload the view.
 * The static UIWindow.openedWindows counter, raised on entering the ship list, a module or the
 * viewer, decides where OnBack returns, and m_blockBackButton holds off further back presses until
 * a transition finishes.
 */
using UnityEngine;
using System;
using System.Globalization;
using I2.Loc;

public class UIOutfittingOld : UIWindow
{
	/// <summary>
	/// Current screen. ShowShipsList, ConfigureShip and OnShipModuleSelect return early when asked
	/// for the mode already set, and Viewer and OnBack pick their camera and target from it.
	/// </summary>
	private enum Mode
	{
		shipset = 0,
		ship = 1,
		modules = 2,
		module = 3,
	}

	public HangarCamera hangarCamera;
	public UIObject backButton;

	public UIItemsList itemsList;
	public UIItemInfo itemInfo;

	public UIScreenModules uiScreenModules;

	public UIObject main;

	Mode m_mode;
	/// <summary>
	/// True while the viewer is on. Show then keeps the back button fully opaque, and OnBack leaves
	/// the viewer instead of changing screens.
	/// </summary>
	bool m_viewer;
	/// <summary>
	/// Set by OnBack when a transition starts and cleared in that transition's completion callback,
	/// so a second Escape or button press cannot start another one meanwhile.
	/// </summary>
	bool m_blockBackButton;

	/// <summary>
	/// Slot and module last opened by OnShipModuleSelect. OnBack replays them when it leaves the
	/// viewer with three windows counted.
	/// </summary>
	int m_lastSlotId = 0;
	HttpModule m_lastModule = null;

	/// <summary>
	/// Passes callback to Corousync.WaitForComplete with the window fade and the back-button fade
	/// as steps, each handed its next continuation. In the viewer the back button goes to full
	/// opacity whatever alpha is. Viewer(..., true) fades the window to 0, so this still leaves a
	/// visible way back.
	/// </summary>
	public override void Show (float alpha, float time, Action callback)
	{
		Corousync.WaitForComplete (callback, (next) => base.Show (alpha, time, next),
			(next)=>backButton.Show (m_viewer ? 1f : alpha, time, next));
	}

	public void ShowShipsets()
	{
		ShowShipsets ( null);
	}

	/// <summary>
	/// Enters shipset mode: fades out, loads the current shipset into itemInfo and all user
	/// shipsets into itemsList while hidden, then fades in and runs callback. Unlike ShowShipsList
	/// it has no mode guard and leaves openedWindows alone, so OnBack's case 2 lowers the counter
	/// itself.
	/// </summary>
	public void ShowShipsets(Action callback)
	{
		m_mode = Mode.shipset;

		hangarCamera.ShipsetsCamera();

		Show (0f, 0.2f, () =>
		{
			itemInfo.LoadShipset(UserManager.Instance.GetCurrentShipSet());
			itemsList.LoadShipsets(UserManager.Instance.userInfo.shipSets);
			Show(1f, 0.2f, callback);
		});
	}

	/// <summary>
	/// Fades the processing overlay in, then asks the backend to select the shipset. On success the
	/// shipset list is refetched before the overlay hides and the screen reloads, so the list
	/// reflects the new selection. On failure, reached when the user cancels the error dialog, the
	/// overlay just hides.
	/// </summary>
	public void OnShipsetApply(HttpShipset shipset)
	{
		UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"),1f,0.5f, () =>
        {
            ShipsetApplyProcess(shipset, (bool success) =>
            {
                if (success)
                {
                    Hangar.FetchShipsets(() =>
                    {
                        UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
                        ShowShipsets();
                    });
                }
                else
                {
                    UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
                }
            });
        });
    }

    /// <summary>
    /// Reports through callback: the backend's success handler reports true. On error a dialog
    /// opens whose cancel action reports false and whose second button calls this method again with
    /// the same arguments, so retries can repeat until success or cancel.
    /// </summary>
    void ShipsetApplyProcess(HttpShipset shipset, Action<bool> callback)
    {
        BackendManager.SelectShipset(shipset._id, (Exception ex) =>
        {
            // ex.Message is passed to the localizer as a term key rather than shown directly.
            UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(ex.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("ok").ToUpper(),
            () =>
            {
                callback(false);
            }, 
            () =>
            {
                ShipsetApplyProcess(shipset, callback);
            });
        }, (HttpShipset processedShipset) =>
        {
            callback(true);
        });
    }

	/// <summary>
	/// Previews the shipset on the hangar model and compares it in itemInfo without applying it.
	/// Applying goes through OnShipsetApply.
	/// </summary>
	public void OnShipsetSelect(HttpShipset shipset)
	{
		HangarShipBuilder.ChangeShip ( shipset);
		itemInfo.CompareShipset(shipset);
		
		hangarCamera.ShipsetsCamera();
	}

	public void BuyNewShipset()
	{
        // The price in this confirmation is a fixed string. The cancel action is null, and only
        // the second (buy) button starts the purchase.
        UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("buy-new-slot").ToUpper(), LocalizationManager.GetTermTranslation("do-you-really-want-to")+" "+LocalizationManager.GetTermTranslation("buy-new-slot").ToLower()+"?\n " + "200 000 CR",
        LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("buy").ToUpper(),
        null,
        () =>
        {
            UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1f, 0.5f, () =>
            {
                BuyNewShipSetProcess((bool success) =>
                {
                    if (success)
                    {
                        // WaitForComplete takes the completion action first and the steps after
                        // it. Here the steps refetch shipsets, transactions and character data,
                        // and the first lambda hides the overlay and reloads the shipset list.
                        Corousync.WaitForComplete(() =>
                        {
                            UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
                            ShowShipsets();
                        },
                            (next) =>
                            {
                                Hangar.FetchShipsets(next);
                            },
                            (next) =>
                            {
                                Hangar.FetchTransactions(next);
                            },
                            (next) =>
                            {
                                Hangar.FetchCharacter(next);
                            });
                    }
                    else
                    {
                        UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
                    }
                });
            });
        });
    }

    /// <summary>
    /// Same cancel-or-retry pattern as ShipsetApplyProcess, with a retry label on the second
    /// button. The shipset returned on success is not used.
    /// </summary>
    void BuyNewShipSetProcess(Action<bool> callback)
    {
        BackendManager.AddShipset((Exception ex) =>
        {
            UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(ex.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(),
            () =>
            {
                callback(false);
            },
            () =>
            {
                BuyNewShipSetProcess(callback);
            });
        }, (HttpShipset shipset) =>
        {
            callback(true);
        });
    }

	/// <summary>
	/// The mode guard means the counter is raised only when the ship list is entered, not on repeat
	/// calls. While faded out it loads the current shipset's ship into itemInfo and all ships into
	/// itemsList.
	/// </summary>
	public void ShowShipsList()
	{
		if(m_mode == Mode.ship)
			return;

		m_mode = Mode.ship;

		UIWindow.openedWindows++;

		hangarCamera.ShipsCamera();

		Show ( 0f, 0.2f, () =>
		{
			itemInfo.LoadShip(BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId));
            itemsList.LoadShips(BackendManager.GetAllShips());
            Show();
		});
	}

	/// <summary>
	/// Builds a sale confirmation in which each item shows its refund as price × (1 − sellTax),
	/// formatted with N0 under the ru culture, which groups thousands with a space and shows no
	/// decimals. Example: price 12000 with sellTax 0.25 gives +9 000.
	/// </summary>
	public void SellShip(HttpShipset shipset)
	{
		HttpShip ship = BackendManager.GetShip(shipset.shipId);
		HttpCurrency shipCurrency = BackendManager.GetCurrency(ship.currencyId);

        string title = LocalizationManager.GetTermTranslation("sell").ToUpper() + " " + Utilities.ItemNameToLocalizedName(ship.name).ToUpper();
        string message = LocalizationManager.GetTermTranslation("do-you-really-want-to")+" "+ LocalizationManager.GetTermTranslation("sell").ToLower() +" "+ Utilities.ItemNameToLocalizedName(ship.name) + "?";
        message += "\n" + LocalizationManager.GetTermTranslation("sell-note") + "\n";
        message += "\n" + LocalizationManager.GetTermTranslation("specification").ToUpper();
        message += "\n" + Utilities.ItemNameToLocalizedName(ship.name) + " +" + (ship.price * (1 - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + shipCurrency.name;

        // Both loops skip entries equal to one fixed id before any module lookup. shipCurrency is
        // reassigned per module so each line shows that module's own currency name.
        for (int i = 0; i < shipset.weapons.Length; i++)
        {
            if(shipset.weapons[i] == "57a7129b4c3bbe3c24f539e7")
            continue;

            HttpModule module = BackendManager.GetModule(shipset.weapons[i]);
            shipCurrency = BackendManager.GetCurrency(module.currencyId);

            message += "\n" + Utilities.ItemNameToLocalizedName(module.name) + " +" + (module.price * (1 - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + shipCurrency.name; 
        }
        
        for (int i = 0; i < shipset.subsystems.Length; i++)
        {
            if(shipset.subsystems[i] == "57a712bf4c3bbe3c24f539e8")
            continue;

            HttpModule module = BackendManager.GetModule(shipset.subsystems[i]);
            shipCurrency = BackendManager.GetCurrency(module.currencyId);

            message += "\n" + Utilities.ItemNameToLocalizedName(module.name) + " +" + (module.price * (1 - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + shipCurrency.name;
        }

        // Totals come from the shipset's own CR and CRY sums, taxed like the lines, and each part
        // appears only when its sum is positive. With 0 CR and 500 CRY at tax 0.2 the line ends "+
        // / +400 CRY"; with both sums zero only the "+" remains.
        int crPrice = shipset.CalculateCRPrice();
        int cryPrice = shipset.CalculateCRYPrice();

        message += "\n\n" + LocalizationManager.GetTermTranslation("total-cost").ToUpper() + " +" + (crPrice > 0f ? (crPrice * (1 - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR": string.Empty) + (cryPrice > 0f ? " / +" + (cryPrice * (1 - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY" : string.Empty);

        UIGlobalDialogWindow.GlobalDialog(title, message, LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("sell").ToUpper(),
            null,
            () =>
            {
                UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1f, 0.5f, () =>
                {
                    // The sale request carries no shipset id, so the shipset parameter only feeds
                    // the text above. After success the three data sets are refetched, then the
                    // ship list reloads while faded out.
                    SellShipProcess((bool success) =>
                    {
                        if (success)
                        {
                            Corousync.WaitForComplete(() =>
                            {
                                UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
                                Show(0f, 0.2f, () =>
                                {
                                    itemInfo.LoadShip(BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId));
                                    itemsList.LoadShips(BackendManager.GetAllShips());
                                    hangarCamera.ShipsCamera();
                                    Show();
                                });
                            },
                            (next) =>
                            {
                                Hangar.FetchShipsets(next);
                            },
                            (next) =>
                            {
                                Hangar.FetchTransactions(next);
                            },
                            (next) =>
                            {
                                Hangar.FetchCharacter(next);
                            });
                        }
                        else
                        {
                            UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
                        }
                    });
                });
            }
	    );
    }

    /// <summary>
    /// Same cancel-or-retry pattern as the other process methods. The returned shipset is ignored
    /// and only success is reported.
    /// </summary>
    void SellShipProcess(Action<bool> callback)
    {
        BackendManager.SellShip((Exception ex) =>
        {
            UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(ex.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(),
            () =>
            {
                callback(false);
            },
            () =>
            {
                SellShipProcess(callback);
            });
        }, (HttpShipset shipset) =>
        {
            callback(true);
        });
    }

	/// <summary>
	/// Builds a purchase confirmation. If the equipped ship is not named empty-ship, buying first
	/// sells the current shipset. The message then lists refunds for the ship and its modules, the
	/// new ship's price as a minus line, and a net total per currency.
	/// </summary>
	public void BuyShip(HttpShip ship)
	{
		HttpCurrency shipCurrency = BackendManager.GetCurrency(ship.currencyId);
		string message = LocalizationManager.GetTermTranslation("do-you-really-want-to") + " " + LocalizationManager.GetTermTranslation("buy").ToLower() +" "+ Utilities.ItemNameToLocalizedName(ship.nameId) + "?";

        HttpShipset equippedShipSet = UserManager.Instance.GetCurrentShipSet();
        HttpShip equippedShip = BackendManager.GetShip(equippedShipSet.shipId);

        bool sellOperationRequire = false;

        if (equippedShip.name != "empty-ship")
        {
            sellOperationRequire = true;

            message += "\n" + LocalizationManager.GetTermTranslation("buy-note") + "\n";
            message += "\n" + LocalizationManager.GetTermTranslation("specification").ToUpper();
            message += "\n" + Utilities.ItemNameToLocalizedName(equippedShip.name) + " +" + (equippedShip.price * (1 - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + shipCurrency.name;

            for (int i = 0; i < equippedShipSet.weapons.Length; i++)
            {
                if(equippedShipSet.weapons[i] == "57a7129b4c3bbe3c24f539e7")
                continue;

                HttpModule module = BackendManager.GetModule(equippedShipSet.weapons[i]);
                HttpCurrency currency = BackendManager.GetCurrency(module.currencyId);

                message += "\n" + Utilities.ItemNameToLocalizedName(module.name) + " +" + (module.price * (1 - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name; 
            }
            
            for (int i = 0; i < equippedShipSet.subsystems.Length; i++)
            {
                if(equippedShipSet.subsystems[i] == "57a712bf4c3bbe3c24f539e8")
                continue;

                HttpModule module = BackendManager.GetModule(equippedShipSet.subsystems[i]);
                HttpCurrency currency = BackendManager.GetCurrency(module.currencyId);

                message += "\n" + Utilities.ItemNameToLocalizedName(module.name) + " +" + (module.price * (1 - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;
            }

            message += "\n" + Utilities.ItemNameToLocalizedName(ship.name) + " -" + ship.price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + shipCurrency.name;

            // Net per currency is the taxed value of the equipped set minus the new ship's price,
            // subtracted from CR or CRY by the currency's name. Example: a CR value of 50000 at
            // tax 0.2 gives 40000, and a 60000 CR ship leaves −20000, shown as -20 000 CR.
            float additionalCR = equippedShipSet.CalculateCRPrice() * (1 - UserManager.Instance.userInfo.sellTax);
            float additionalCRY = equippedShipSet.CalculateCRYPrice() * (1 - UserManager.Instance.userInfo.sellTax);

            additionalCR -= shipCurrency.name == "CR" ? ship.price : 0;
            additionalCRY -= shipCurrency.name == "CRY" ? ship.price : 0;

            // A zero net omits its part, and the sign is written separately from Mathf.Abs of the
            // amount. The CRY part carries a " / " prefix even when the CR part is empty.
            message += "\n\n" + LocalizationManager.GetTermTranslation("total-cost").ToUpper() + " " + (additionalCR != 0f ? (additionalCR > 0f ? "+" : "-") + Mathf.Abs(additionalCR).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR" : string.Empty) + (additionalCRY != 0f ? " / " + (additionalCRY > 0f ? "+" : "-") + Mathf.Abs(additionalCRY).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY" : string.Empty);
        }
        else
        {
            // With nothing to sell, the total is just the new ship's price as a minus in its own
            // currency.
            message += "\n\n" + LocalizationManager.GetTermTranslation("total-cost").ToUpper() + " -" + ship.price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + shipCurrency.name;
        }

        UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("buy").ToUpper()+" " + Utilities.ItemNameToLocalizedName(ship.name).ToUpper(), message, LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("buy").ToUpper(),
		null, 
		() =>
        {
            UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1f, 0.5f, () =>
            {
                // The purchase starts only after the sale reports success. If the purchase then
                // fails or is cancelled, the overlay hides and this method does nothing further
                // about the finished sale.
                if (sellOperationRequire)
                {
                    SellShipProcess((bool sellSuccess) =>
                    {
                        if (sellSuccess)
                        {
                            BuyShipProcess(ship, (bool buySuccess) =>
                            {
                                if (buySuccess)
                                {
                                    Corousync.WaitForComplete(() =>
                                    {
                                        UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
                                        Show(0f, 0.2f, () =>
                                        {
                                            itemInfo.LoadShip(BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId));
                                            itemsList.LoadShips(BackendManager.GetAllShips());
                                            hangarCamera.ShipsCamera();
                                            Show();
                                        });
                                    },
                                    (next) =>
                                    {
                                        Hangar.FetchShipsets(next);
                                    },
                                    (next) =>
                                    {
                                        Hangar.FetchTransactions(next);
                                    },
                                    (next) =>
                                    {
                                        Hangar.FetchCharacter(next);
                                    });
                                }
                                else
                                {
                                    UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
                                }
                            });
                        }
                        else
                        {
                            UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
                        }
                    });
                }
                else
                {
                    BuyShipProcess(ship, (bool success) =>
                    {
                        if (success)
                        {
                            Corousync.WaitForComplete(() =>
                            {
                                UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
                                Show(0f, 0.2f, () =>
                                {
                                    itemInfo.LoadShip(BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId));
                                    itemsList.LoadShips(BackendManager.GetAllShips());
                                    hangarCamera.ShipsCamera();
                                    Show();
                                });
                            },
                            (next) =>
                            {
                                Hangar.FetchShipsets(next);
                            },
                            (next) =>
                            {
                                Hangar.FetchTransactions(next);
                            },
                            (next) =>
                            {
                                Hangar.FetchCharacter(next);
                            });
                        }
                        else
                        {
                            UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
                        }
                    });
                }
            });
        });
    }

    /// <summary>
    /// Buys by ship id with the same cancel-or-retry dialog. Success is reported without using the
    /// returned shipset.
    /// </summary>
    void BuyShipProcess(HttpShip ship, Action<bool> callback)
    {
        BackendManager.BuyShip(ship._id, (Exception ex) =>
        {
            UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(ex.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(),
            () =>
            {
                callback(false);
            },
            () =>
            {
                BuyShipProcess(ship, callback);
            });
        }, (HttpShipset shipset) =>
        {
            callback(true);
        });
    }

	/// <summary>
	/// Previews a ship from the list on the hangar model and in itemInfo. Nothing is bought here.
	/// </summary>
	public void OnShipSelect(HttpShip ship)
	{
		HangarShipBuilder.ChangeShip ( ship);
		itemInfo.CompareShip(ship);

		hangarCamera.ShipsCamera();
	}
	
	public void ConfigureShip()
	{
		ConfigureShip ( null);
	}

	/// <summary>
	/// Turns the viewer on first, so m_viewer stays true on the module screen and OnBack takes its
	/// viewer branch to leave it. Viewer raises openedWindows once its fade ends. The window is
	/// then hidden, and the module screen is set up with the current shipset and faded in, running
	/// callback.
	/// </summary>
	public void ConfigureShip(Action callback)
	{
		if(m_mode == Mode.modules)
			return;

		m_mode = Mode.modules;

		Viewer ( -1, true);

		Show ( 0f);
		
		uiScreenModules.Init ( UserManager.Instance.GetCurrentShipSet());
		uiScreenModules.Show(1f, 0.2f, callback);
	}
	
	/// <summary>
	/// Opens the list for slot id. It stores the slot and module for OnBack, clears m_viewer and
	/// counts one more window, and for weapons it also aims the camera at the slot. After the
	/// module screen fades out, itemsList gets either weapon or subsystem modules, with a matching
	/// category string.
	/// </summary>
	public void OnShipModuleSelect ( int id, HttpModule module)
	{
		if(m_mode == Mode.module)
			return;

		m_mode = Mode.module;

		m_lastSlotId = id;
        m_lastModule = module;

        m_viewer = false;

		UIWindow.openedWindows++;

		if(module.isWeapon)
			hangarCamera.OnWeaponSelect ( id);

		uiScreenModules.Show(0f, 0.2f, () =>
		{
			itemInfo.LoadModule(id, module);
			itemsList.LoadModules(module.isWeapon ? BackendManager.GetWeaponModules() : BackendManager.GetSubsystemModules(), module.isWeapon ? "weapon" : "subsystem");
            Show();
		});
	}

	public void OnModuleSelect ( HttpModule module)
	{
	}

	
	public void Viewer ( int moduleId, bool show)
	{
        Viewer(moduleId, show, null);
	}

    /// <summary>
    /// Sets m_viewer before fading because Show reads it: entering fades the window to 0 but keeps
    /// the back button visible. The entry fade's completion raises openedWindows and sets isOpen,
    /// which keeps Update's Escape check working. Leaving fades back to 1 and does not lower the
    /// counter. The camera then orbits or returns by mode; moduleId matters only in module mode,
    /// and the other callers pass -1.
    /// </summary>
    public void Viewer(int moduleId, bool show, Action callback)
    {
        m_viewer = show;

        if (m_viewer)
        {
            Show(0f, 0.2f, () =>
            {
                UIWindow.openedWindows++;
                isOpen = true;
                if (callback != null)
                    callback.Invoke();
            });
        }
        else
        {
            Show(1f, 0.2f, callback);
        }

        switch (m_mode)
        {
            case Mode.shipset:
                if (m_viewer)
                {
                    hangarCamera.ActiveShipCameraOrbit(-17f);
                }
                else
                {
                    hangarCamera.ShipsetsCamera();
                }
                break;
            case Mode.ship:

                if (m_viewer)
                {
                    hangarCamera.ActiveShipCameraOrbit(-17f);
                }
                else
                {
                    hangarCamera.ShipsCamera();
                }
                break;
            case Mode.modules:
                if (m_viewer)
                {
                    hangarCamera.ActiveModulesCameraOrbit(-15f);
                }
                else
                {
                    hangarCamera.ShipsCamera();
                }
                break;
            case Mode.module:
                if (m_viewer)
                {
                    hangarCamera.ActiveWeaponCameraOrbit(moduleId, -5f);
                }
                else
                {
                    hangarCamera.OnWeaponSelect(moduleId);
                }
                break;
        }
    }

	/// <summary>
	/// Escape acts as the back button, but only while isOpen is set.
	/// </summary>
	public void Update()
	{
		if(isOpen && Input.GetKeyDown ( KeyCode.Escape) == true)
		{
			OnBack ();
		}
	}

	/// <summary>
	/// Steps back one level. In the viewer it leaves the viewer first; then, in modules mode, it
	/// returns to ship mode and hides the module screen. With three windows counted it resets the
	/// ship model, reopens the stored module and lowers the counter. Outside the viewer,
	/// openedWindows picks the target: 1 goes to main, 2 to the shipset list, 3 to the module
	/// overview.
	/// </summary>
	public void OnBack()
	{
		// A press that arrives while a transition is still running is dropped here.
		if(m_blockBackButton)
			return;
		
		m_blockBackButton = true;

		if(m_viewer)
		{
			Viewer ( -1, false, () =>
			{
				m_blockBackButton = false;

				// modules
				if(m_mode == Mode.modules)
				{
					m_mode = Mode.ship;
					uiScreenModules.Show ( 0f);
				}

				// modules
				if(m_mode == Mode.modules)
				{
					m_mode = Mode.ship;
					uiScreenModules.Show ( 0f);
				}
				
				if(openedWindows == 3)
				{
					HangarShipBuilder.ResetShip();
					OnShipModuleSelect ( m_lastSlotId, m_lastModule);
					openedWindows--;
				}

			});
		}
		else
		{
			switch(openedWindows)
			{
			// The counter is left unchanged here. The window hides behind main, and the block
			// clears once main has faded in.
			case 1: //main
				
				HangarShipBuilder.ResetShip();

				Show ( 0f);
				main.Show ( 1f, 0.2f, ()=>
				{
					m_blockBackButton = false;
				});

				hangarCamera.DefaultCamera();

                break;

			case 2: // ships or list of shipsets

				HangarShipBuilder.ResetShip();
				
				ShowShipsets ( ()=>
				{
					m_blockBackButton = false;
				});
   
                // ShowShipsets does not touch the counter, so it is lowered here to match leaving
                // the ship list.
                openedWindows--;

                break;

			case 3: // modules
		
				HangarShipBuilder.ResetShip();

				// ConfigureShip's callback clears m_blockBackButton once the module screen is
				// shown. Its own guard returns early if the mode is already modules.
				ConfigureShip ( ()=>
				{
					m_blockBackButton = false;
				});

				// Lowered from 3 to 2 to match leaving the single-module list.
				openedWindows--;
                
				break;
            }
		}
	}
}
