/*
 * Runs the hangar outfitting window, where the user browses and selects ship sets, swaps ships,
 * and buys or sells weapon and subsystem modules for the current set. A depth counter,
 * m_iternalWindows, tracks how far the user has drilled in: ship sets, configuration, a ship or
 * module list, or the free camera view. OnBack and Viewer switch on that counter to decide what to
 * restore. Each purchase or sale shows a confirmation dialog with prices after sellTax and covers
 * the screen with the processing overlay. It then calls a *Process method that talks to
 * BackendManager behind a cancel/retry error dialog, and finally refreshes hangar data and the
 * panels. The shown ship set, the edited slot and the previewed module live in fields that all
 * these paths share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Outfitting window built on UIWindow. It stays subscribed to Hangar.onDataProcessComplete from
/// Awake to OnDestroy, so m_currentShipset follows freshly processed hangar data.
/// </summary>
public class UIOutfitting : UIWindow
{
	public UIObject backButton;

	public UIObject battleButton;

	public HangarCamera hangarCamera;

	public UIItemsList itemsList;

	public UIItemInfo itemInfo;

	public UIScreenModules uiScreenModules;

	public UIObject main;

	/// <summary>
	/// Navigation depth. 0 is the ship set view and 1 is the configuration screen after
	/// ConfigureShipset. 2 is a ship or module list. Viewer raises 0 to 1 or 2 to 3 for the free
	/// camera view. Each opener called with useCounter true adds one and OnBack removes one, so
	/// calls that only restore a level pass false to keep the count balanced.
	/// </summary>
	private int m_iternalWindows;

	/// <summary>
	/// Ship set shown in the window. It can differ from the user's current set while the user
	/// browses the list, and SelectShipset applies whatever is held here.
	/// </summary>
	private HttpShipset m_currentShipset;

	/// <summary>
	/// Module installed in the slot being edited, as read from the shipset. It is null on the
	/// configuration and ship screens, and OnBack case 3 uses that to tell which list to restore.
	/// </summary>
	private HttpModule m_currentModule;

	/// <summary>
	/// Module previewed from the list but not bought. OnBack case 2 removes it from the hangar ship
	/// and puts m_currentModule back.
	/// </summary>
	private HttpModule m_selectedModule;

	[SerializeField]
	private AudioClip selectModuleSound;

	/// <summary>
	/// Index into the shipset's weapons or subsystems array and into the loaded ship's
	/// weaponMountingPoints. ConfigureShipset sets it to -1, so the module sell and buy methods
	/// need ShowModules to have set a real slot first.
	/// </summary>
	[HideInInspector]
	public int m_currentSlotId;

	/// <summary>
	/// Set on entry to OnBack and cleared only in the completion callback of the transition it
	/// starts, so Escape pressed again mid-transition is ignored.
	/// </summary>
	private bool m_blockBackButton;

	public override void Awake()
	{
		base.Awake();
		// The matching removal in OnDestroy keeps the static event from calling into a destroyed
		// window.
		Hangar.onDataProcessComplete += OnHangarProcessDataComplete;
	}

	public void OnDestroy()
	{
		Hangar.onDataProcessComplete -= OnHangarProcessDataComplete;
	}

	public void OnHangarProcessDataComplete()
	{
		// After hangar data is processed, the user's current set replaces any set picked by
		// browsing the list.
		m_currentShipset = UserManager.Instance.GetCurrentShipSet();
	}

	public override void Show(float alpha, float time, Action callback)
	{
		// WaitForComplete gets callback as its finishing action plus two steps, each handed a next
		// action, so the window and its buttons change side by side.
		Corousync.WaitForComplete(callback, delegate(Action next)
		{
			base.Show(alpha, time, next);
		}, delegate(Action next)
		{
			backButton.Show(alpha, time, next);
			// The battle button is always given alpha 0 here, whatever alpha is passed, while the
			// back button follows the argument.
			battleButton.Show(0f, time, next);
		});
	}

	public void Open()
	{
		// Analytics event sent through AppMetrica each time the window opens.
		AppMetrica.Instance.ReportEvent("Show outfitting");
		m_currentShipset = UserManager.Instance.GetCurrentShipSet();
		hangarCamera.ShipsetsCamera();
		// The steps are chained: the main screen first, then this window. Only after both are the
		// panels loaded with the current set and all the user's sets, followed by the final
		// Show().
		main.Show(0f, 0.2f, delegate
		{
			Show(0f, 0.2f, delegate
			{
				itemInfo.LoadShipset(m_currentShipset);
				itemsList.LoadShipsets(UserManager.Instance.userInfo.shipSets);
				Show();
			});
		});
		// Tutorial popup keyed by its term id; the same call with other ids follows each screen
		// change below.
		UITutorialDialog.GlobalNotify("tutorial-outfitting-main", LocalizationManager.GetTermTranslation("outfitting"), LocalizationManager.GetTermTranslation("tutorial-outfitting-main"), LocalizationManager.GetTermTranslation("ok"), null);
	}

	private void StateShipWeapon(bool weaponIsOn)
	{
		// Both this and StateShipShield do nothing when no hangar ship is built or it lacks the
		// needed component.
		SpaceShipFighter currentShip = HangarShipBuilder.GetCurrentShip();
		if (currentShip != null)
		{
			SpaceShipAnimations animations = currentShip.GetComponent<SpaceShipAnimations>();
			if (animations != null)
			{
				animations.SetWeapon(weaponIsOn);
			}
		}
	}

	private void StateShipShield(bool shield)
	{
		SpaceShipFighter currentShip = HangarShipBuilder.GetCurrentShip();
		if (currentShip != null)
		{
			ForceShield forceShield = currentShip.GetComponentInChildren<ForceShield>();
			if (forceShield != null)
			{
				forceShield.SetShieldActive(shield, true, true);
			}
		}
	}

	public void ShowShipsets()
	{
		ShowShipsets(null);
	}

	public void ShowShipsets(Action callback)
	{
		// Switches to the ship set camera, then loads the info panel with m_currentShipset and the
		// list with all the user's sets in parallel. callback runs after both report done.
		hangarCamera.ShipsetsCamera();
		Corousync.WaitForComplete(callback, delegate(Action next)
		{
			itemInfo.LoadShipset(m_currentShipset, next);
		}, delegate(Action next)
		{
			itemsList.LoadShipsets(UserManager.Instance.userInfo.shipSets, next);
		});
	}

	public void SelectShipset()
	{
		// The processing overlay is raised (first value 1) before the request and lowered (0) on
		// either outcome, so the screen stays covered while the backend works.
		UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1f, 0.5f, delegate
		{
			ShipsetApplyProcess(m_currentShipset, delegate(bool success)
			{
				if (success)
				{
					UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
					// Re-read from UserManager because ShipsetApplyProcess has just stored the set
					// the backend returned.
					m_currentShipset = UserManager.Instance.GetCurrentShipSet();
					ShowShipsets();
				}
				else
				{
					UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
				}
			});
		});
	}

	/// <summary>
	/// Asks the backend to make the set current. On error a dialog offers cancel, which reports
	/// false, or retry, which calls this method again with the same arguments, so retries can
	/// repeat without limit. callback is invoked without a null check here and must not be null.
	/// </summary>
	private void ShipsetApplyProcess(HttpShipset shipset, Action<bool> callback)
	{
		BackendManager.SelectShipset(shipset._id, delegate(Exception ex)
		{
			UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(ex.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(), delegate
			{
				callback(false);
			}, delegate
			{
				ShipsetApplyProcess(shipset, callback);
			});
		}, delegate(HttpShipset processedShipset)
		{
			// The set that is current so far is marked inactive before currentShipSetId moves to
			// the returned set. The returned set is also stored under its own id.
			UserManager.Instance.GetCurrentShipSet().active = false;
			UserManager.Instance.userInfo.SetShipset(processedShipset._id, processedShipset);
			UserManager.Instance.userInfo.currentShipSetId = processedShipset._id;
			callback(true);
		});
	}

	public void OnListShipsetSelected(HttpShipset shipset)
	{
		// Local preview only: the hangar ship and the comparison panel change, but nothing is sent
		// until SelectShipset.
		m_currentShipset = shipset;
		HangarShipBuilder.ChangeShip(m_currentShipset);
		itemInfo.CompareShipset(m_currentShipset);
	}

	public void BuyNewShipset()
	{
		// The price tier depends on how many sets the user owns. With one set (Length 1) the new
		// slot costs 100 000 CR; with two or more it costs 500 CRY.
		bool crBuy = UserManager.Instance.userInfo.shipSets.Length < 2;
		UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("buy-new-slot").ToUpper(), 
											LocalizationManager.GetTermTranslation("do-you-really-want-to") + " " + 
											Utilities.ToBoldItemName(LocalizationManager.GetTermTranslation("buy-new-slot")).ToLower() + 
											(crBuy ? "?\n <b>100 000 CR</b>" : "?\n <b><color=" + Utilities.GetCurrencyColorHex("CRY") + ">500 CRY</color></b>"),
											LocalizationManager.GetTermTranslation("cancel").ToUpper(), 
											LocalizationManager.GetTermTranslation("buy").ToUpper(), null, 
											delegate
		{
			if (crBuy)
			{
				// The balance is checked locally before any request. A shortfall opens a dialog
				// offering the CR store instead.
				if (UserManager.Instance.userInfo.credits >= 100000)
				{
					UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1f, 0.5f, delegate
					{
						BuyNewShipSetProcess(delegate(bool success)
						{
							if (success)
							{
								// Hangar data is reloaded before the list is refreshed so that the
								// new set can appear in it.
								Hangar.UpdateForShipset(delegate
								{
									UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
									ShowShipsets();
								});
								Dictionary<string, object> dictionary = new Dictionary<string, object>();
								dictionary.Add("price", 200000);
								AppMetrica.Instance.ReportEvent("Buy shipset", dictionary);
							}
							else
							{
								UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
							}
						});
					});
				}
				else
				{
					UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("not-enough").ToUpper() + " CR", LocalizationManager.GetTermTranslation("do-you-want-to-get-cr") + "?", LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("get-cr").ToUpper(), null, delegate
					{
						UIStore.Instance.ShowCR();
					});
				}
			}
			else if (UserManager.Instance.userInfo.crystallit >= 500)
			{
				UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1f, 0.5f, delegate
				{
					BuyNewShipSetProcess(delegate(bool success)
					{
						if (success)
						{
							Hangar.UpdateForShipset(delegate
							{
								UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
								ShowShipsets();
							});
							Dictionary<string, object> dictionary = new Dictionary<string, object>();
							dictionary.Add("price", 500);
							AppMetrica.Instance.ReportEvent("Buy shipset", dictionary);
						}
						else
						{
							UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
						}
					});
				});
			}
			else
			{
				UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("not-enough").ToUpper() + " CRY", LocalizationManager.GetTermTranslation("do-you-want-to-get-cry") + "?", LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("get-cry").ToUpper(), null, delegate
				{
					UIStore.Instance.ShowCRY();
				});
			}
		});
	}

	/// <summary>
	/// Requests a new set from the backend with the same cancel/retry loop as ShipsetApplyProcess.
	/// The returned set is not used, since the caller reloads hangar data. callback must not be
	/// null.
	/// </summary>
	private void BuyNewShipSetProcess(Action<bool> callback)
	{
		BackendManager.AddShipset(delegate(Exception ex)
		{
			UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(ex.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(), delegate
			{
				callback(false);
			}, delegate
			{
				BuyNewShipSetProcess(callback);
			});
		}, delegate(HttpShipset shipset)
		{
			callback(true);
		});
	}

	public void ConfigureShipset()
	{
		ConfigureShipset(true, null);
	}

	/// <summary>
	/// Opens the configuration level. With useCounter false the depth is left alone, which OnBack
	/// case 2 relies on when it returns here.
	/// </summary>
	public void ConfigureShipset(bool useCounter, Action callback)
	{
		if (useCounter)
		{
			m_iternalWindows++;
		}
		m_currentModule = null;
		// No slot is edited on this screen, so both slot fields are cleared.
		m_currentSlotId = -1;
		hangarCamera.ActiveModulesCameraOrbit();
		// Here the finishing action is a lambda. Once the info and list panels have been given
		// alpha 0, the module screen is initialised from UserManager's current set (not
		// m_currentShipset) and shown, and callback runs only after that.
		Corousync.WaitForComplete(delegate
		{
			uiScreenModules.Init(UserManager.Instance.GetCurrentShipSet());
			uiScreenModules.Show(1f, 0.2f, delegate
			{
				if (callback != null)
				{
					callback();
				}
			});
		}, delegate(Action next)
		{
			itemInfo.Show(0f, 0.2f, next);
		}, delegate(Action next)
		{
			itemsList.Show(0f, 0.2f, next);
		});
		UITutorialDialog.GlobalNotify("tutorial-outfitting-configuring", LocalizationManager.GetTermTranslation("ship-configuration"), LocalizationManager.GetTermTranslation("tutorial-outfitting-configuring"),
									  LocalizationManager.GetTermTranslation("ok"), null);
	}

	public void ShowShips()
	{
		ShowShips(true);
	}

	public void ShowShips(bool useCounter)
	{
		ShowShips(useCounter, null);
	}

	public void ShowShips(bool useCounter, Action callback)
	{
		ShowShips(useCounter, true, callback);
	}

	/// <summary>
	/// Opens the ship list level. With loadCurrentShip true the info panel loads the ship of
	/// m_currentShipset; with false it is just shown with what it holds, as OnBack does when
	/// leaving the free view.
	/// </summary>
	public void ShowShips(bool useCounter, bool loadCurrentShip, Action callback)
	{
		if (useCounter)
		{
			m_iternalWindows++;
		}
		hangarCamera.ShipsCamera();
		// The module screen is given alpha 0 before the panels are reloaded.
		uiScreenModules.Show(0f);
		Corousync.WaitForComplete(callback, delegate(Action next)
		{
			if (loadCurrentShip)
			{
				// The ship is resolved from m_currentShipset.shipId, so a set must already be
				// loaded.
				itemInfo.LoadShip(BackendManager.GetShip(m_currentShipset.shipId), next);
			}
			else
			{
				itemInfo.Show(1f, 0.2f, next);
			}
		}, delegate(Action next)
		{
			itemsList.LoadShips(BackendManager.GetAllShips(), next);
		});
		UITutorialDialog.GlobalNotify("tutorial-outfitting-ships", LocalizationManager.GetTermTranslation("ships"), LocalizationManager.GetTermTranslation("tutorial-outfitting-ships"), LocalizationManager.GetTermTranslation("ok"), null);
	}

	/// <summary>
	/// Preview only: rebuilds the hangar ship and compares stats. BuyShip does the purchase.
	/// </summary>
	public void OnListShipSelected(HttpShip ship)
	{
		HangarShipBuilder.ChangeShip(ship);
		itemInfo.CompareShip(ship);
		hangarCamera.ShipsCamera();
	}

	/// <summary>
	/// Refuses the sale when at most one set holds a real ship. A set counts when its ship's name
	/// lacks the substring empty-ship. Example: three sets, one with a ship named with empty-ship,
	/// give a count of 2, so the sale is allowed.
	/// </summary>
	public void SellShip()
	{
		int realShipCount = 0;
		HttpShipset[] shipSets = UserManager.Instance.GetShipSets();
		foreach (HttpShipset shipset in shipSets)
		{
			if (!BackendManager.GetShip(shipset.shipId).name.Contains("empty-ship"))
			{
				realShipCount++;
			}
		}
		if (realShipCount <= 1)
		{
			UIGlobalDialogWindow.GlobalNotify(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation("cantSellOneShip"), LocalizationManager.GetTermTranslation("cancel").ToUpper(), null);
			return;
		}
		// The dialog lists the ship and each installed module at its sale value, price × (1 −
		// sellTax), formatted with N0 and the ru culture's group separator. For price 10000 and
		// sellTax 0.3 the line reads +7 000 followed by the currency name.
		HttpShip ship = BackendManager.GetShip(m_currentShipset.shipId);
		HttpCurrency httpCurrency = BackendManager.GetCurrency(ship.currencyId);
		string buttonText = LocalizationManager.GetTermTranslation("sell").ToUpper() + " " + Utilities.ItemNameToLocalizedName(ship.name).ToUpper();
		string text = LocalizationManager.GetTermTranslation("do-you-really-want-to") + " " + LocalizationManager.GetTermTranslation("sell").ToLower() + " " + Utilities.ToBoldItemName(Utilities.ItemNameToLocalizedName(ship.name)) + "?";
		text = text + "\n\n" + LocalizationManager.GetTermTranslation("sale-warning").ToUpper();
		text = text + "\n" + LocalizationManager.GetTermTranslation("sell-note") + "\n";
		text = text + "\n" + LocalizationManager.GetTermTranslation("specification").ToUpper();
		text = text + "\n" + Utilities.ItemNameToLocalizedName(ship.name) + " +" + (ship.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + httpCurrency.name;
		for (int j = 0; j < m_currentShipset.weapons.Length; j++)
		{
			// Slots holding this fixed id are left out of the list; the subsystem loop below does
			// the same with its own id.
			if (!(m_currentShipset.weapons[j] == "57a7129b4c3bbe3c24f539e7"))
			{
				HttpModule module = BackendManager.GetModule(m_currentShipset.weapons[j]);
				httpCurrency = BackendManager.GetCurrency(module.currencyId);
				text = text + "\n" + Utilities.ItemNameToLocalizedName(module.name) + " +" + (module.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + httpCurrency.name;
			}
		}
		for (int i = 0; i < m_currentShipset.subsystems.Length; i++)
		{
			if (!(m_currentShipset.subsystems[i] == "57a712bf4c3bbe3c24f539e8"))
			{
				HttpModule subsystem = BackendManager.GetModule(m_currentShipset.subsystems[i]);
				httpCurrency = BackendManager.GetCurrency(subsystem.currencyId);
				text = text + "\n" + Utilities.ItemNameToLocalizedName(subsystem.name) + " +" + (subsystem.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + httpCurrency.name;
			}
		}
		// Per-currency totals come from the set's own price methods and get the same tax factor.
		// Each part is shown only when its price is above zero, and the slash only when both are.
		int crPrice = m_currentShipset.CalculateCRPrice();
		int cryPrice = m_currentShipset.CalculateCRYPrice();
		text = text + "\n\n" +
			LocalizationManager.GetTermTranslation("total-cost").ToUpper() + "<b><color=" + Utilities.GetCurrencyColorHex("CR") + ">"
			+ ((crPrice > 0) ? (" +" + (crPrice * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR") : string.Empty)
			+ (((crPrice > 0) && (cryPrice > 0)) ? " / " : string.Empty) + "</color></b>"
			+ "<b><color=" + Utilities.GetCurrencyColorHex("CRY") + ">"
			+ ((cryPrice > 0) ? (" +" + (cryPrice * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY") : string.Empty)
			+ "</color></b>";

		UIGlobalDialogWindow.GlobalDialog(buttonText, text, LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("sell").ToUpper(),
										  null, delegate
		{
			UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1f, 0.5f, delegate
			{
				SellShipProcess(delegate(bool success)
				{
					if (success)
					{
						// After the sale, hangar data is reloaded, then the window is rebuilt on
						// the ship list for the set UserManager now reports as current.
						Hangar.UpdateForShipset(delegate
						{
							UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
							Show(0f, 0.2f, delegate
							{
								// The hangar ship is reset before the info panel loads the newly
								// current ship.
								HangarShipBuilder.ResetShip();
								itemInfo.LoadShip(BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId));
								itemsList.LoadShips(BackendManager.GetAllShips());
								hangarCamera.ShipsCamera();
								Show();
							});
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
	/// Prices are taken before the request, so the amount credited and reported uses the ship and
	/// sellTax as they were when the sale started. The (int) casts below truncate, so a sale value
	/// of 7000.9 credits 7000.
	/// </summary>
	private void SellShipProcess(Action<bool> callback)
	{
		HttpShip ship = BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId);
		HttpCurrency currency = BackendManager.GetCurrency(ship.currencyId);
		float shipPrice = ship.price * (1f - UserManager.Instance.userInfo.sellTax);
		BackendManager.SellShip(delegate(Exception ex)
		{
			UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(ex.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(), delegate
			{
				if (callback != null)
				{
					callback(false);
				}
			}, delegate
			{
				SellShipProcess(callback);
			});
		}, delegate(HttpShipset shipset)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("id", ship._id);
			dictionary.Add("currency", currency.name);
			dictionary.Add("price", shipPrice);
			AppMetrica.Instance.ReportEvent("Sell ship", dictionary);
			// Any currency name other than CR is credited to crystallit.
			if (currency.name == "CR")
			{
				UserManager.Instance.userInfo.credits += (int)shipPrice;
			}
			else
			{
				UserManager.Instance.userInfo.crystallit += (int)shipPrice;
			}
			// The window and UserManager both take the set the backend returned.
			m_currentShipset = shipset;
			UserManager.Instance.SetCurrentShipset(shipset);
			if (callback != null)
			{
				callback(true);
			}
		});
	}

	/// <summary>
	/// Buys a ship for the current set. When the set holds a ship not named exactly empty-ship, the
	/// old ship is sold first (sellOperationRequire), and the dialog shows the trade-in.
	/// </summary>
	public void BuyShip(HttpShip ship)
	{
		HttpCurrency httpCurrency = BackendManager.GetCurrency(ship.currencyId);
		string text = LocalizationManager.GetTermTranslation("do-you-really-want-to") + " " + LocalizationManager.GetTermTranslation("buy").ToLower() + " " +
					  Utilities.ToBoldItemName(Utilities.ItemNameToLocalizedName(ship.name)) +
					  "?";
		HttpShipset currentShipSet = UserManager.Instance.GetCurrentShipSet();
		HttpShip currentShip = BackendManager.GetShip(currentShipSet.shipId);
		bool sellOperationRequire = false;
		HttpCurrency currentShipCurrency;
		// Exact name match here, while SellShip tests for the substring.
		if (currentShip.name != "empty-ship")
		{
			currentShipCurrency = BackendManager.GetCurrency(currentShip.currencyId);
			sellOperationRequire = true;
			text = text + "\n" + LocalizationManager.GetTermTranslation("buy-note") + "\n";
			text = text + "\n" + LocalizationManager.GetTermTranslation("specification").ToUpper();
			text = text + "\n" + Utilities.ItemNameToLocalizedName(currentShip.name) + " +" + (currentShip.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currentShipCurrency.name;
			for (int i = 0; i < currentShipSet.weapons.Length; i++)
			{
				if (!(currentShipSet.weapons[i] == "57a7129b4c3bbe3c24f539e7"))
				{
					HttpModule module = BackendManager.GetModule(currentShipSet.weapons[i]);
					HttpCurrency currency = BackendManager.GetCurrency(module.currencyId);
					text = text + "\n" + Utilities.ItemNameToLocalizedName(module.name) + " +" + (module.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + currency.name;
				}
			}
			for (int j = 0; j < currentShipSet.subsystems.Length; j++)
			{
				if (!(currentShipSet.subsystems[j] == "57a712bf4c3bbe3c24f539e8"))
				{
					HttpModule subsystem = BackendManager.GetModule(currentShipSet.subsystems[j]);
					HttpCurrency subsystemCurrency = BackendManager.GetCurrency(subsystem.currencyId);
					text = text + "\n" + Utilities.ItemNameToLocalizedName(subsystem.name) + " +" + (subsystem.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + subsystemCurrency.name;
				}
			}
			text = text + "\n" + Utilities.ItemNameToLocalizedName(ship.name) + " -" + ship.price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + httpCurrency.name;
			// Net per currency is the set's sale value after tax minus the new ship's price in
			// that ship's currency. For a set worth 50 000 CR, sellTax 0.2 and a 60 000 CR ship,
			// crTotal is 40 000 − 60 000 = −20 000, shown as -20 000 CR. A total of zero is left
			// out.
			float crTotal = currentShipSet.CalculateCRPrice() * (1f - UserManager.Instance.userInfo.sellTax);
			float cryTotal = currentShipSet.CalculateCRYPrice() * (1f - UserManager.Instance.userInfo.sellTax);
			crTotal -= ((httpCurrency.name == "CR") ? ship.price : 0);
			cryTotal -= ((httpCurrency.name == "CRY") ? ship.price : 0);
			text = text + "\n\n" +
				LocalizationManager.GetTermTranslation("total-cost").ToUpper() + " <b><color=" + Utilities.GetCurrencyColorHex("CR") + ">"
				+ ((crTotal != 0f) ? ((crTotal > 0f ? "+" : "-") + Mathf.Abs(crTotal).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR") : string.Empty)
				+ "</color></b>"
				+ "<b><color=" + Utilities.GetCurrencyColorHex("CRY") + ">"
				+ ((cryTotal != 0f) ? (" / " + (cryTotal > 0f ? "+" : "-") + Mathf.Abs(cryTotal).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY") : string.Empty)
				+ "</color></b>";
		}
		else
		{
			// No trade-in: only the new ship's price is shown, as a cost in its own currency
			// colour.
			text = text + "\n\n" +
				LocalizationManager.GetTermTranslation("total-cost").ToUpper() + "<b><color=" + Utilities.GetCurrencyColorHex(httpCurrency.name) + "> -"
				+ ship.price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + httpCurrency.name + "</color></b>";
		}
		UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("buy").ToUpper() + " " + Utilities.ItemNameToLocalizedName(ship.name).ToUpper(), text,
										  LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("buy").ToUpper(), null,
										  delegate
		{
			UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1f, 0.5f, delegate
			{
				// The sale and the purchase run in sequence. If the sale fails or is cancelled,
				// the purchase is never attempted and the overlay is lowered.
				if (sellOperationRequire)
				{
					SellShipProcess(delegate(bool sellSuccess)
					{
						if (sellSuccess)
						{
							BuyShipProcess(ship, delegate(bool buySuccess)
							{
								if (buySuccess)
								{
									// On success the set is re-read from UserManager and OnBack
									// steps out one level.
									Hangar.UpdateForOutfitting(delegate
									{
										UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
										m_currentShipset = UserManager.Instance.GetCurrentShipSet();
										itemInfo.LoadShipset(m_currentShipset);
										OnBack();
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
					BuyShipProcess(ship, delegate(bool success)
					{
						if (success)
						{
							Hangar.UpdateForOutfitting(delegate
							{
								UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
								m_currentShipset = UserManager.Instance.GetCurrentShipSet();
								itemInfo.LoadShipset(m_currentShipset);
								OnBack();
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
	/// The local balance is charged the full ship price only after the backend confirms. The
	/// analytics event records the price as a negative value.
	/// </summary>
	private void BuyShipProcess(HttpShip ship, Action<bool> callback)
	{
		HttpCurrency currency = BackendManager.GetCurrency(ship.currencyId);
		BackendManager.BuyShip(ship._id, delegate(Exception ex)
		{
			UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(ex.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(), delegate
			{
				if (callback != null)
				{
					callback(false);
				}
			}, delegate
			{
				BuyShipProcess(ship, callback);
			});
		}, delegate(HttpShipset shipset)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("id", ship._id);
			dictionary.Add("currency", currency.name);
			dictionary.Add("price", -ship.price);
			AppMetrica.Instance.ReportEvent("Buy ship", dictionary);
			if (currency.name == "CR")
			{
				// Any currency other than CR is taken from crystallit.
				UserManager.Instance.userInfo.credits -= ship.price;
			}
			else
			{
				UserManager.Instance.userInfo.crystallit -= ship.price;
			}
			m_currentShipset = shipset;
			UserManager.Instance.SetCurrentShipset(shipset);
			if (callback != null)
			{
				callback(true);
			}
		});
	}

	public void ShowModules(int id, HttpModule module, bool isWeapon)
	{
		ShowModules(id, module, true, isWeapon);
	}

	public void ShowModules(int id, HttpModule module, bool useCounter, bool isWeapon)
	{
		ShowModules(id, module, useCounter, isWeapon, null);
	}

	/// <summary>
	/// Opens the module list for slot id, where module is the module installed there. A weapon slot
	/// aims the camera at the slot and uses its mounting point; a subsystem slot uses the ship
	/// camera and no mounting point.
	/// </summary>
	public void ShowModules(int id, HttpModule module, bool useCounter, bool isWeapon, Action callback)
	{
		if (useCounter)
		{
			m_iternalWindows++;
		}
		m_currentModule = module;
		m_currentSlotId = id;
		if (isWeapon)
		{
			hangarCamera.OnWeaponSelect(id);
			UITutorialDialog.GlobalNotify("tutorial-outfitting-weapons", LocalizationManager.GetTermTranslation("weapons"), LocalizationManager.GetTermTranslation("tutorial-outfitting-weapons"), LocalizationManager.GetTermTranslation("ok"), null);
		}
		else
		{
			hangarCamera.ShipsCamera();
			UITutorialDialog.GlobalNotify("tutorial-outfitting-subsystems", LocalizationManager.GetTermTranslation("subsystems"), LocalizationManager.GetTermTranslation("tutorial-outfitting-subsystems"),
										  LocalizationManager.GetTermTranslation("ok"), null);
		}
		// The panels are loaded only after the module screen has finished its change, and callback
		// runs after the list load has been started.
		uiScreenModules.Show(0f, 0.2f, delegate
		{
			itemInfo.shipsetInfo.Reset();
			itemInfo.LoadModule(id, module);
			Transform mountingPoint = null;
			if (isWeapon)
			{
				// The mounting point is read from the loaded hangar ship by slot id, so id must be
				// within its weaponMountingPoints.
				mountingPoint = HangarShipBuilder.loadedShip.weaponMountingPoints[id];
			}
			itemsList.LoadModules(isWeapon ? BackendManager.GetWeaponModules() : BackendManager.GetSubsystemModules(), isWeapon ? "weapon" : "subsystem", null, mountingPoint);
			if (callback != null)
			{
				callback();
			}
		});
	}

	/// <summary>
	/// Preview: the chosen module is fitted to the hangar ship in the edited slot and compared with
	/// the installed one.
	/// </summary>
	public void OnListModuleSelected(HttpModule module)
	{
		m_selectedModule = module;
		itemInfo.CompareModule(module);
		HangarShipBuilder.ChangeModule(module, m_currentSlotId);
		if (selectModuleSound != null)
		{
			Camera mainCamera = Camera.main;
			if (!(mainCamera == null))
			{
				AudioSource audioSource = mainCamera.GetComponent<AudioSource>();
				// The sound is skipped while the camera's source is already playing, so quick
				// clicks do not stack it.
				if (!(audioSource == null) && !audioSource.isPlaying)
				{
					audioSource.PlayOneShot(selectModuleSound);
				}
			}
		}
	}

	/// <summary>
	/// Counts radar subsystems on m_currentShipset by module type name; weapons are not scanned.
	/// GetSightCount does the same for sighting systems.
	/// </summary>
	private int GetRadarCount()
	{
		int radarCount = 0;
		for (int i = 0; i < m_currentShipset.subsystems.Length; i++)
		{
			HttpModule module = BackendManager.GetModule(m_currentShipset.subsystems[i]);
			if (BackendManager.GetModuleType(module.moduleTypeId).name == "radar")
			{
				radarCount++;
			}
		}
		return radarCount;
	}

	private int GetSightCount()
	{
		int sightCount = 0;
		for (int i = 0; i < m_currentShipset.subsystems.Length; i++)
		{
			HttpModule module = BackendManager.GetModule(m_currentShipset.subsystems[i]);
			if (BackendManager.GetModuleType(module.moduleTypeId).name == "sightingSystem")
			{
				sightCount++;
			}
		}
		return sightCount;
	}

	/// <summary>
	/// Returns true, after showing an error, when removing this module would leave no radar or no
	/// sighting system. newModule is the replacement. When it is of the same type it is counted
	/// too, so swapping a radar for another radar is allowed.
	/// </summary>
	private bool CheckModule(HttpModule module, HttpModule newModule = null)
	{
		bool result = false;
		// Only radar and sighting system types are restricted; any other type returns false and
		// passes.
		string name = BackendManager.GetModuleType(module.moduleTypeId).name;
		if (name == "radar")
		{
			int radarCount = GetRadarCount();
			if (newModule != null && BackendManager.GetModuleType(newModule.moduleTypeId).name == "radar")
			{
				radarCount++;
			}
			// Example: with one radar installed and newModule null the count is 1, so the sale is
			// refused. Replacing it with another radar gives 2, which passes.
			if (radarCount <= 1)
			{
				UIGlobalDialogWindow.GlobalNotify(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation("cantSellOneRadar"), LocalizationManager.GetTermTranslation("cancel").ToUpper(), null);
				result = true;
			}
		}
		else if (name == "sightingSystem")
		{
			int sightCount = GetSightCount();
			if (newModule != null && BackendManager.GetModuleType(newModule.moduleTypeId).name == "sightingSystem")
			{
				sightCount++;
			}
			if (sightCount <= 1)
			{
				UIGlobalDialogWindow.GlobalNotify(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation("cantSellOneSight"), LocalizationManager.GetTermTranslation("cancel").ToUpper(), null);
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Sells the module in the edited slot, read from m_currentShipset by slot id and by the kind
	/// of m_currentModule. CheckModule must pass first.
	/// </summary>
	public void SellModule()
	{
		HttpModule module = BackendManager.GetModule(m_currentModule.isWeapon ? m_currentShipset.weapons[m_currentSlotId] : m_currentShipset.subsystems[m_currentSlotId]);
		HttpCurrency httpCurrency = BackendManager.GetCurrency(module.currencyId);
		if (!CheckModule(module))
		{
			string buttonText = LocalizationManager.GetTermTranslation("sell").ToUpper() + " " + Utilities.ItemNameToLocalizedName(module.name).ToUpper();
			string text = LocalizationManager.GetTermTranslation("do-you-really-want-to") + " " + LocalizationManager.GetTermTranslation("sell").ToLower() + " " + Utilities.ToBoldItemName(Utilities.ItemNameToLocalizedName(module.name)) + "?";
			text = text + "\n\n" + LocalizationManager.GetTermTranslation("sale-warning").ToUpper();
			// Only the module's own currency gets a price, so at most one part of the total line
			// is filled.
			int crPrice = (httpCurrency.name == "CR") ? module.price : 0;
			int cryPrice = (httpCurrency.name == "CRY") ? module.price : 0;
			text = text + "\n\n" +
				LocalizationManager.GetTermTranslation("total-cost").ToUpper() + "<b><color=" + Utilities.GetCurrencyColorHex("CR") + ">"
				+ ((crPrice > 0) ? (" +" + (crPrice * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR") : string.Empty)
				+ (((crPrice > 0) && (cryPrice > 0)) ? " / " : string.Empty) + "</color></b>"
				+ "<b><color=" + Utilities.GetCurrencyColorHex("CRY") + ">"
				+ ((cryPrice > 0) ? (" +" + (cryPrice * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY") : string.Empty)
				+ "</color></b>";

			UIGlobalDialogWindow.GlobalDialog(buttonText, text, LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("sell").ToUpper(),
											  null, delegate
			{
				UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1f, 0.5f, delegate
				{
					SellModuleProcess(delegate(bool success)
					{
						if (success)
						{
							Hangar.UpdateForOutfitting(delegate
							{
								UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
								Show(0f, 0.2f, delegate
								{
									HangarShipBuilder.ResetShip();
									// The depth is lowered before ShowModules raises it again with
									// its default useCounter true, so the level ends where it
									// started.
									m_iternalWindows--;
									// The slot now holds what the backend put there, so the
									// installed module is looked up again.
									m_currentModule = BackendManager.GetModule(m_currentModule.isWeapon ? m_currentShipset.weapons[m_currentSlotId] : m_currentShipset.subsystems[m_currentSlotId]);
									ShowModules(m_currentSlotId, m_currentModule, m_currentModule.isWeapon);
									m_selectedModule = null;
									Show();
								});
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
	}

	/// <summary>
	/// Sells m_currentModule from m_currentSlotId, sending the slot as a string. The sale value is
	/// computed before the request, as in SellShipProcess.
	/// </summary>
	private void SellModuleProcess(Action<bool> callback)
	{
		HttpCurrency currency = BackendManager.GetCurrency(m_currentModule.currencyId);
		float modulePrice = m_currentModule.price * (1f - UserManager.Instance.userInfo.sellTax);
		BackendManager.SellModule(m_currentModule._id, m_currentSlotId.ToString(), delegate(Exception ex)
		{
			UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(ex.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(), delegate
			{
				if (callback != null)
				{
					callback(false);
				}
			}, delegate
			{
				SellModuleProcess(callback);
			});
		}, delegate(HttpShipset shipset)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("id", m_currentModule._id);
			dictionary.Add("currency", currency.name);
			dictionary.Add("price", modulePrice);
			AppMetrica.Instance.ReportEvent("Sell module", dictionary);
			if (currency.name == "CR")
			{
				UserManager.Instance.userInfo.credits += (int)modulePrice;
			}
			else
			{
				UserManager.Instance.userInfo.crystallit += (int)modulePrice;
			}
			m_currentShipset = shipset;
			UserManager.Instance.SetCurrentShipset(shipset);
			if (callback != null)
			{
				callback(true);
			}
		});
	}

	/// <summary>
	/// Buys module into m_currentSlotId. If the slot holds the empty weapon or empty subsystem, the
	/// dialog shows only the cost. Otherwise CheckModule may stop the purchase, and the installed
	/// module is sold first.
	/// </summary>
	public void BuyModule(HttpModule module)
	{
		HttpCurrency httpCurrency = BackendManager.GetCurrency(module.currencyId);
		string text = LocalizationManager.GetTermTranslation("do-you-really-want-to") + " " + LocalizationManager.GetTermTranslation("buy").ToLower() + " " +
					  Utilities.ToBoldItemName(Utilities.ItemNameToLocalizedName(module.name)) +
					  "?";
		HttpShipset currentShipSet = UserManager.Instance.GetCurrentShipSet();
		// The installed module is read from the array that matches the new module's kind.
		HttpModule installedModule = BackendManager.GetModule(module.isWeapon ? currentShipSet.weapons[m_currentSlotId] : currentShipSet.subsystems[m_currentSlotId]);
		bool sellOperationRequire = false;
		if (installedModule.name == "empty-weapon" || installedModule.name == "empty-subsystem")
		{
			text = text + "\n\n" +
				LocalizationManager.GetTermTranslation("total-cost").ToUpper() + "<b><color=" + Utilities.GetCurrencyColorHex(httpCurrency.name) + "> -"
				+ module.price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + httpCurrency.name + "</color></b>";
		}
		else
		{
			HttpCurrency installedCurrency = BackendManager.GetCurrency(installedModule.currencyId);
			// Replacing the last radar or sighting system with a module of another type is stopped
			// here, before any dialog opens.
			if (CheckModule(installedModule, module))
			{
				return;
			}
			sellOperationRequire = true;
			text = text + "\n" + LocalizationManager.GetTermTranslation("buy-module-note") + "\n";
			text = text + "\n" + LocalizationManager.GetTermTranslation("specification").ToUpper();
			text = text + "\n" + Utilities.ItemNameToLocalizedName(installedModule.name) + " +" + (installedModule.price * (1f - UserManager.Instance.userInfo.sellTax)).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + installedCurrency.name;
			text = text + "\n" + Utilities.ItemNameToLocalizedName(module.name) + " -" + module.price.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " " + httpCurrency.name;
			// The totals are ints, so the sale value is truncated before the new price is
			// subtracted. Example: an installed 1 500 CR module at sellTax 0.3 gives 1 050;
			// subtracting a 2 000 CR module gives −950, shown as -950 CR with no CRY part.
			int crTotal = (int)((installedCurrency.name == "CR") ? (installedModule.price * (1f - UserManager.Instance.userInfo.sellTax)) : 0f);
			int cryTotal = (int)((installedCurrency.name == "CRY") ? (installedModule.price * (1f - UserManager.Instance.userInfo.sellTax)) : 0f);
			crTotal -= ((httpCurrency.name == "CR") ? module.price : 0);
			cryTotal -= ((httpCurrency.name == "CRY") ? module.price : 0);
			// The CRY part appears only when cryTotal is not zero, and its slash only when a CR
			// part is shown too.
			text = text + "\n\n" +
				LocalizationManager.GetTermTranslation("total-cost").ToUpper() + " <b><color=" + Utilities.GetCurrencyColorHex("CR") + ">"
				+ ((crTotal != 0) ? ((crTotal > 0 ? "+" : "-") + Mathf.Abs(crTotal).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR") : string.Empty)
				+ "</color></b>"
				+ ((cryTotal != 0) ? (((crTotal != 0) ? " / " : string.Empty) + "<b><color=" + Utilities.GetCurrencyColorHex("CRY") + ">"
								   + ((cryTotal > 0) ? ("+" + Mathf.Abs(cryTotal).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY") : ("-" + Mathf.Abs(cryTotal).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CRY"))
								   + "</color></b>") : string.Empty);
		}
		UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("buy").ToUpper() + " " + Utilities.ItemNameToLocalizedName(module.name).ToUpper(), text, LocalizationManager.GetTermTranslation("cancel").ToUpper(),
										  LocalizationManager.GetTermTranslation("buy").ToUpper(), null, delegate
		{
			UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1f, 0.5f, delegate
			{
				if (sellOperationRequire)
				{
					SellModuleProcess(delegate(bool sellSuccess)
					{
						if (sellSuccess)
						{
							BuyModuleProcess(module, delegate(bool buySuccess)
							{
								if (buySuccess)
								{
									Hangar.UpdateForOutfitting(delegate
									{
										UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
										m_currentShipset = UserManager.Instance.GetCurrentShipSet();
										itemInfo.LoadShipset(m_currentShipset);
										// Both module fields are cleared before OnBack, so case 2
										// does not treat the bought module as a preview to remove.
										m_currentModule = null;
										m_selectedModule = null;
										OnBack();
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
					BuyModuleProcess(module, delegate(bool success)
					{
						if (success)
						{
							Hangar.UpdateForOutfitting(delegate
							{
								UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 0f, 0.5f);
								m_currentShipset = UserManager.Instance.GetCurrentShipSet();
								itemInfo.LoadShipset(m_currentShipset);
								m_currentModule = null;
								m_selectedModule = null;
								OnBack();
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
	/// The full module price is deducted locally only after the backend confirms. On error the same
	/// cancel/retry loop applies.
	/// </summary>
	private void BuyModuleProcess(HttpModule module, Action<bool> callback)
	{
		HttpCurrency currency = BackendManager.GetCurrency(module.currencyId);
		BackendManager.BuyModule(module._id, m_currentSlotId.ToString(), delegate(Exception ex)
		{
			UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(ex.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(), delegate
			{
				if (callback != null)
				{
					callback(false);
				}
			}, delegate
			{
				BuyModuleProcess(module, callback);
			});
		}, delegate(HttpShipset shipset)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("id", module._id);
			dictionary.Add("currency", currency.name);
			dictionary.Add("price", -module.price);
			AppMetrica.Instance.ReportEvent("Buy module", dictionary);
			if (currency.name == "CR")
			{
				UserManager.Instance.userInfo.credits -= module.price;
			}
			else
			{
				UserManager.Instance.userInfo.crystallit -= module.price;
			}
			m_currentShipset = shipset;
			UserManager.Instance.SetCurrentShipset(shipset);
			if (callback != null)
			{
				callback(true);
			}
		});
	}

	/// <summary>
	/// Enters the free camera view, only from depth 0 or 2; at any other depth nothing happens. It
	/// gives the list and info panels alpha 0, deploys the weapons and raises the depth by one.
	/// </summary>
	public void Viewer()
	{
		switch (m_iternalWindows)
		{
			case 0:
				hangarCamera.ActiveShipCameraOrbit(hangarCamera.GetDefaultPosition(), Vector3.zero);
				itemInfo.Show(0f);
				itemsList.Show(0f);
				m_iternalWindows++;
				StateShipWeapon(true);
				StateShipShield(true);
				break;
			case 2:
				// On a weapon slot the camera orbits that slot. Otherwise it orbits the ship with
				// (0, 120, 0) as the second vector and turns the shield on.
				if (m_currentModule != null && m_currentModule.isWeapon)
				{
					hangarCamera.ActiveWeaponCameraOrbit(m_currentSlotId);
				}
				else
				{
					hangarCamera.ActiveShipCameraOrbit(hangarCamera.GetDefaultPosition(), new Vector3(0f, 120f, 0f));
					StateShipShield(true);
				}
				itemInfo.Show(0f);
				itemsList.Show(0f);
				m_iternalWindows++;
				StateShipWeapon(true);
				break;
		}
	}

	public void Update()
	{
		// isOpen comes from UIWindow, so Escape is ignored while the window is closed.
		if (!isOpen)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack();
		}
	}

	/// <summary>
	/// Steps back one level according to m_iternalWindows.
	/// </summary>
	public void OnBack()
	{
		if (m_blockBackButton)
		{
			return;
		}
		m_blockBackButton = true;
		switch (m_iternalWindows)
		{
			// Leaves outfitting: the hangar ship is reset and the main screen returns. The back
			// lock is released once main finishes.
			case 0:
				HangarShipBuilder.ResetShip();
				hangarCamera.DefaultCamera();
				Show(0f, 0.2f, delegate
				{
					main.Show(1f, 0.2f, delegate
					{
						m_blockBackButton = false;
					});
					battleButton.Show(1f, 0.2f, null);
				});
				break;
			// Back from configuration, or from the free view over ship sets: weapons and shield
			// are turned off and the set list returns.
			case 1:
				m_iternalWindows--;
				Corousync.WaitForComplete(delegate
				{
					m_blockBackButton = false;
				}, delegate(Action next)
				{
					ShowShipsets(next);
				}, delegate(Action next)
				{
					uiScreenModules.Show(0f, 0.2f, next);
				});
				StateShipWeapon(false);
				StateShipShield(false);
				break;
			// Back from a module or ship list to configuration. A previewed module is taken out of
			// the slot and the installed one put back; otherwise only the module hash is reset.
			case 2:
				HangarShipBuilder.ResetShip();
				if (m_selectedModule != null)
				{
					HangarShipBuilder.RemoveModuleFromSlot(m_selectedModule, m_currentSlotId, true);
					HangarShipBuilder.ChangeModule(m_currentModule, m_currentSlotId);
					m_selectedModule = null;
				}
				else
				{
					HangarShipBuilder.ResetModuleHash();
				}
				m_iternalWindows--;
				// useCounter is false because the depth was already lowered above.
				ConfigureShipset(false, delegate
				{
					m_blockBackButton = false;
				});
				break;
			// Back from the free view. It restores the ship list when no slot was being edited,
			// and that slot's module list otherwise.
			case 3:
				m_iternalWindows--;
				uiScreenModules.Show(0f, 0.2f, delegate
				{
					if (m_currentModule == null)
					{
						ShowShips(false, false, delegate
						{
							m_blockBackButton = false;
						});
					}
					else
					{
						// The slot's list reloads the installed module; one previewed but not bought
						// stays selected, so the comparison panel shows it against the installed one.
						ShowModules(m_currentSlotId, m_currentModule, false, m_currentModule.isWeapon, delegate
						{
							itemInfo.CompareModule((m_selectedModule == null) ? m_currentModule : m_selectedModule);
							m_blockBackButton = false;
						});
					}
				});
				break;
		}
	}
}
