/*
 * Drives a six-tab store window, each tab a button paired with a container of UIStoreOffer
 * children, and runs purchase flows that spend the crystallit balance shown as CRY. Every tab
 * switch passes through Reset, which re-enables all tab buttons and fades every container out;
 * only then do the window and the chosen container fade in. m_tabBlock is shared by all tab
 * methods, so a second switch is ignored until the first container has finished showing.
 * PurchaseCR, PurchaseConsumable and License share one path: price by id, balance check, backend
 * call under a processing overlay, then analytics, profile update and hangar refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.Collections.Generic;
using System.Linq;

public class UIStore : UIWindow {

	/// <summary>
	/// Set by the first instance to wake and cleared only by that same instance on destroy; a later
	/// instance leaves it pointing at the first.
	/// </summary>
	public static UIStore Instance { get; private set; }

	public Button SpecialButton;
	public Button CRButton;
	public Button CRYButton;
	public Button licenseButton;
	public Button consumablesButton;
	public Button packagesButton;

	/// <summary>
	/// Awake collects each container's active UIStoreOffer children into the matching list below,
	/// so every container must be assigned and its offers present when the window wakes.
	/// </summary>
	public UIObject SpecialContainer;
	public UIObject CRContainer;
	public UIObject CRYContainer;
	public UIObject licenseContainer;
	public UIObject consumablesContainer;
	public UIObject packagesContainer;

	public List<UIStoreOffer> SpecialOfferList;
	public List<UIStoreOffer> CRYOfferList;
	public List<UIStoreOffer> CROfferList;
	public List<UIStoreOffer> LicenseOfferList;
	public List<UIStoreOffer> ConsuumablesOfferList;
	public List<UIStoreOffer> PackagesOfferList;

	/// <summary>
	/// Optional labels; Update writes them only when assigned.
	/// </summary>
	[SerializeField]
	private Text repairsKitText;
	[SerializeField]
	private Text shieldKitText;

	/// <summary>
	/// True while a tab switch runs; each tab method sets it and only the chosen container's Show
	/// callback clears it.
	/// </summary>
	private bool m_tabBlock;

	/// <summary>
	/// The lists are rebuilt from the containers' children on every Awake, replacing whatever the
	/// inspector held.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		if (Instance == null)
		{
			Instance = this;
		}

		if (SpecialOfferList == null)
		{
			SpecialOfferList = new List<UIStoreOffer>();
		}
		SpecialOfferList = SpecialContainer.transform.GetComponentsInChildren<UIStoreOffer>().ToList();

		if (CRYOfferList == null)
		{
			CRYOfferList = new List<UIStoreOffer>();
		}
		CRYOfferList = CRYContainer.transform.GetComponentsInChildren<UIStoreOffer>().ToList();

		if (CROfferList == null)
		{
			CROfferList = new List<UIStoreOffer>();
		}
		CROfferList = CRContainer.transform.GetComponentsInChildren<UIStoreOffer>().ToList();

		if (LicenseOfferList == null)
		{
			LicenseOfferList = new List<UIStoreOffer>();
		}
		LicenseOfferList = licenseContainer.transform.GetComponentsInChildren<UIStoreOffer>().ToList();

		if (ConsuumablesOfferList == null)
		{
			ConsuumablesOfferList = new List<UIStoreOffer>();
		}
		ConsuumablesOfferList = consumablesContainer.transform.GetComponentsInChildren<UIStoreOffer>().ToList();

		if (PackagesOfferList == null)
		{
			PackagesOfferList = new List<UIStoreOffer>();
		}
		PackagesOfferList = packagesContainer.transform.GetComponentsInChildren<UIStoreOffer>().ToList();
	}

	public void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Returns the store to its neutral state: all six tab buttons interactable and every container
	/// faded to alpha 0 over 0.1 s. The six fade steps and the callback go to
	/// Corousync.WaitForComplete, each step handing its next continuation to a container's Show.
	/// callback may be null, as Hide passes.
	/// </summary>
	public void Reset(System.Action callback)
	{
		SpecialButton.interactable = true;
		CRButton.interactable = true;
		CRYButton.interactable = true;
		licenseButton.interactable = true;
		consumablesButton.interactable = true;
		packagesButton.interactable = true;

		Corousync.WaitForComplete(() =>
		{
			if (callback != null) callback();
		}, new System.Action<System.Action>[]
		{
			(next) =>
			{
				CRContainer.Show(0f, 0.1f, next);
			},
			(next) =>
			{
				CRYContainer.Show(0f, 0.1f, next);
			},
			(next) =>
			{
				licenseContainer.Show(0f, 0.1f, next);
			},
			(next) =>
			{
				consumablesContainer.Show(0f, 0.1f, next);
			},
			(next) =>
			{
				SpecialContainer.Show(0f, 0.1f, next);
			},
			(next) =>
			{
				packagesContainer.Show(0f, 0.1f, next);
			}
		});
	}

	/// <summary>
	/// Entry from the hangar: reports the store-open event and opens the CRY tab.
	/// </summary>
	public void ShowFromHangar()
	{
		AppMetrica.Instance.ReportEvent("Show store");
		ShowCRY();
	}

	/// <summary>
	/// Returns at once while another switch runs. After Reset, the window fades to alpha 1 over 0.2
	/// s and, when that ends, the CR container fades in over 0.1 s and the block lifts. The button
	/// is disabled and the offers animate right after the window fade starts, without waiting for
	/// it. The other five tab methods repeat these steps for their own button, container and list.
	/// </summary>
	public void ShowCR()
	{
		if (m_tabBlock) return;
		AppMetrica.Instance.ReportEvent("Show CR");
		m_tabBlock = true;
		Reset(() =>
		{
			Show(1f, 0.2f, () =>
			{
				CRContainer.Show(1f, 0.1f, () =>
				{
					m_tabBlock = false;
				});
			});
			CRButton.interactable = false;
			foreach (var item in CROfferList)
			{
				item.OnAppear();
			}
		});
	}

	public void ShowSpeciial()
	{
		if (m_tabBlock) return;
		AppMetrica.Instance.ReportEvent("Show store special");
		m_tabBlock = true;
		Reset(() =>
		{
			Show(1f, 0.2f, () =>
			{
				SpecialContainer.Show(1f, 0.1f, () =>
				{
					m_tabBlock = false;
				});
			});
			SpecialButton.interactable = false;
			foreach (var item in SpecialOfferList)
			{
				item.OnAppear();
			}
		});
	}

	/// <summary>
	/// Besides the hangar entry, this tab is also where the not-enough-CRY dialogs of all three
	/// purchase flows lead.
	/// </summary>
	public void ShowCRY()
	{
		if (m_tabBlock) return;
		AppMetrica.Instance.ReportEvent("Show CRY");
		m_tabBlock = true;
		Reset(() =>
		{
			Show(1f, 0.2f, () =>
			{
				CRYContainer.Show(1f, 0.1f, () =>
				{
					m_tabBlock = false;
				});
			});
			CRYButton.interactable = false;
			foreach (var item in CRYOfferList)
			{
				item.OnAppear();
			}
		});
	}

	public void ShowLicense()
	{
		if (m_tabBlock) return;
		AppMetrica.Instance.ReportEvent("Show license");
		m_tabBlock = true;
		Reset(() =>
		{
			Show(1f, 0.2f, () =>
			{
				licenseContainer.Show(1f, 0.1f, () =>
				{
					m_tabBlock = false;
				});
			});
			licenseButton.interactable = false;
			foreach (var item in LicenseOfferList)
			{
				item.OnAppear();
			}
		});
	}

	public void ShowConsumables()
	{
		if (m_tabBlock) return;
		AppMetrica.Instance.ReportEvent("Show consumables");
		m_tabBlock = true;
		Reset(() =>
		{
			Show(1f, 0.2f, () =>
			{
				consumablesContainer.Show(1f, 0.1f, () =>
				{
					m_tabBlock = false;
				});
			});
			consumablesButton.interactable = false;
			foreach (var item in ConsuumablesOfferList)
			{
				item.OnAppear();
			}
		});
	}

	public void ShowPackages()
	{
		if (m_tabBlock) return;
		AppMetrica.Instance.ReportEvent("Show packages");
		m_tabBlock = true;
		Reset(() =>
		{
			Show(1f, 0.2f, () =>
			{
				packagesContainer.Show(1f, 0.1f, () =>
				{
					m_tabBlock = false;
				});
			});
			packagesButton.interactable = false;
			foreach (var item in PackagesOfferList)
			{
				item.OnAppear();
			}
		});
	}

	/// <summary>
	/// While the window is open, Escape hides it and both kit labels are rewritten every frame, so
	/// they follow the repairskit and shieldkit counts with no change event. The translated
	/// "you-have-count" term is the format string, and the bold white count is its argument 0.
	/// </summary>
	public void Update()
	{

		if (isOpen)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Hide();
			}

			if (repairsKitText != null)
			{
				repairsKitText.text = string.Format(LocalizationManager.GetTermTranslation("you-have-count"), "<b><color=white>" + UserManager.Instance.userInfo.repairskit + "</color></b>");
			}

			if (shieldKitText != null)
			{
				shieldKitText.text = string.Format(LocalizationManager.GetTermTranslation("you-have-count"), "<b><color=white>" + UserManager.Instance.userInfo.shieldkit + "</color></b>");
			}
		}
	}

	public override void Show(float alpha, float time, System.Action callback)
	{
		base.Show(alpha, time, callback);
	}

	/// <summary>
	/// Fades the window to alpha 0 over 0.2 s; only when that ends does Reset fade the containers
	/// and re-enable the buttons.
	/// </summary>
	public void Hide()
	{
		Show(0f, 0.2f, () =>
		{
			Reset(null);
		});
	}

	/// <summary>
	/// Called by UIStoreOffer with the offer's product id. Non-guests go on to StoreManager; guests
	/// get a notice whose dismissal calls UIGlobalOverlayProcessing.Show(0f, null), the same call
	/// the other flows use to hide the overlay.
	/// </summary>
	public void Purchase(string purchaseId)
	{
		if (!(ApplicationManager.Instance.isGuest))
		{
			AppMetrica.Instance.ReportEvent("Purchase CRY " + purchaseId);
			StoreManager.Instance.Purchase(purchaseId);
		}
		else
		{
			AppMetrica.Instance.ReportEvent("Purchase CRY Failed beacuse GUEST");
			UIGlobalDialogWindow.GlobalNotify(LocalizationManager.GetTermTranslation("unable-to-complete-action"), LocalizationManager.GetTermTranslation("not-auth-purchase"), LocalizationManager.GetTermTranslation("ok").ToUpper(), () =>
			{
				UIGlobalOverlayProcessing.Show(0f, null);
			});
		}
	}

	/// <summary>
	/// Exchanges CRY for a CR pack. The id picks the price and is also translated as a term for the
	/// dialog. For "250000cr" the cost is 550, so a balance of 600 passes and the dialog ends with
	/// 550 CRY. An id outside the table leaves the cost at 0, which any balance of 0 or more
	/// covers.
	/// </summary>
	public void PurchaseCR(string productId)
	{
		AppMetrica.Instance.ReportEvent("Purchase CR begin" + productId);
		string title = LocalizationManager.GetTermTranslation("activate").ToUpper() + " CR";
		string description = LocalizationManager.GetTermTranslation("do-you-really-want-to") + "\n" + LocalizationManager.GetTermTranslation("activate").ToLower() + " " + LocalizationManager.GetTermTranslation(productId).ToUpper() + "?";

		int productCost = 0;

		switch (productId)
		{
			case "100000cr":
				productCost = 250;
				break;
			case "250000cr":
				productCost = 550;
				break;
			case "600000cr":
				productCost = 1200;
				break;
			case "1500000cr":
				productCost = 2500;
				break;
			case "3500000cr":
				productCost = 5250;
				break;
			case "8000000cr":
				productCost = 11000;
				break;
		}

		// Only the confirmation's activate callback starts the overlay and the backend call, so
		// cancelling makes no backend call.
		if (UserManager.Instance.userInfo.crystallit >= productCost)
		{
			description += "\n\n"
					 + LocalizationManager.GetTermTranslation("total-cost").ToUpper() + " " +
					 "<b><color=" + Utilities.GetCurrencyColorHex("CRY") + ">" + productCost + " " + "CRY" + "</color></b>";

			UIGlobalDialogWindow.GlobalDialog(title, description, LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("activate").ToUpper(), null, () =>
			{
				UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1f, () =>
				{
					// The first callback gets the failure and shows its message, looked up as a
					// term, with cancel and retry; the second gets the updated character, reports
					// the purchase with its price, applies the profile and refreshes the hangar
					// before hiding the overlay.
					BackendManager.PurchaseCR(productId, _exception =>
					{
						UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(_exception.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(),
						() =>
						{
							UIGlobalOverlayProcessing.Show(0f, null);
						},
						() =>
						{
							// Retry starts over from the top, so the balance is checked again and
							// the confirmation dialog reopens. The overlay is hidden first, since
							// cancelling that dialog leaves it as it is.
							UIGlobalOverlayProcessing.Show(0f, null);
							PurchaseCR(productId);
						});
					}, _character =>
					{
						var eventAttributes = new Dictionary<string, object>();
						eventAttributes.Add("id", productId);
						eventAttributes.Add("currency", "CR");
						eventAttributes.Add("price", productCost);
						AppMetrica.Instance.ReportEvent("Buy CR", eventAttributes);

						BackendManager.UpdateProfileData(_character);
						Hangar.UpdateHangarInfo(() =>
						{
							UIGlobalOverlayProcessing.Show(0f, null);
						});
					});
				});
			});
		}
		else
		{
			// The dialog's second button switches to the CRY tab.
			AppMetrica.Instance.ReportEvent("Purchase CR not enought " + "CRY");
			UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("not-enough").ToUpper() + " " + "CRY", LocalizationManager.GetTermTranslation("do-you-want-to-get-cry") + "?",
				LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("get-cry").ToUpper(), null,
				() =>
				{
					ShowCRY();
				});
		}
	}

	/// <summary>
	/// Buys a consumable with CRY without a confirmation dialog: "repairkit" costs 10 and
	/// "shieldkit" 15, so a balance of 12 buys a repair kit but not a shield kit. An unknown id
	/// costs 0.
	/// </summary>
	public void PurchaseConsumable(string productId)
	{
		AppMetrica.Instance.ReportEvent("Purchase consumable begin" + productId);

		int productCost = 0;

		switch (productId)
		{
			case "repairkit":
				productCost = 10;
				break;
			case "shieldkit":
				productCost = 15;
				break;
		}

		if (UserManager.Instance.userInfo.crystallit >= productCost)
		{
			UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1f, () =>
			{
				BackendManager.PurchaseConsumables(productId, _exception =>
				{
					UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(_exception.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(),
					() =>
					{
						UIGlobalOverlayProcessing.Show(0f, null);
					},
					() =>
					{
						// Retry calls the whole method again, repeating the balance check and the
						// backend call.
						PurchaseConsumable(productId);
					});
				}, _character =>
				{
					var eventAttributes = new Dictionary<string, object>();
					eventAttributes.Add("id", productId);
					eventAttributes.Add("currency", "Consumbales");
					eventAttributes.Add("price", productCost);
					AppMetrica.Instance.ReportEvent("Buy Consumbales", eventAttributes);

					// Only this flow passes true as a second argument; the CR and license flows
					// pass the character alone.
					BackendManager.UpdateProfileData(_character, true);
					Hangar.UpdateHangarInfo(() =>
					{
						UIGlobalOverlayProcessing.Show(0f, null);
					});
				});
			});
		}
		else
		{
			AppMetrica.Instance.ReportEvent("Purchase consumable not enought " + "CRY");
			UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("not-enough").ToUpper() + " " + "CRY", LocalizationManager.GetTermTranslation("do-you-want-to-get-cry") + "?",
				LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("get-cry").ToUpper(), null,
				() =>
				{
					ShowCRY();
				});
		}
	}

	/// <summary>
	/// Activates the advanced pilot license for a period id paid in CRY; the id picks the price and
	/// is shown as a translated term. For "7days" the cost is 1250, and a balance of exactly 1250
	/// is enough since the check is &gt;=. An unknown id costs 0. The rest mirrors PurchaseCR:
	/// confirmation, overlay, BackendManager.License, then analytics, profile update and hangar
	/// refresh.
	/// </summary>
	public void License(string licenseId)
	{
		AppMetrica.Instance.ReportEvent("Purchase license begin" + licenseId);
		string title = LocalizationManager.GetTermTranslation("activate").ToUpper() + " " + LocalizationManager.GetTermTranslation("advanced-pilot-license").ToUpper();
		string description = LocalizationManager.GetTermTranslation("do-you-really-want-to") + "\n" + LocalizationManager.GetTermTranslation("activate").ToLower() + " "
							 + LocalizationManager.GetTermTranslation("advanced-pilot-license").ToBoldItemName().ToLower() + " " + LocalizationManager.GetTermTranslation(licenseId) + "?";

		description += "\n\n" + LocalizationManager.GetTermTranslation("advanced-license-description");

		int licenseCost = 0;

		switch (licenseId)
		{
			case "1day":
				licenseCost = 250;
				break;
			case "3days":
				licenseCost = 650;
				break;
			case "7days":
				licenseCost = 1250;
				break;
			case "30days":
				licenseCost = 2500;
				break;
			case "90days":
				licenseCost = 6500;
				break;
			case "360days":
				licenseCost = 16000;
				break;
		}

		if (UserManager.Instance.userInfo.crystallit >= licenseCost)
		{
			description += "\n\n"
						   + LocalizationManager.GetTermTranslation("total-cost").ToUpper() + " "
						   + "<b><color=" + Utilities.GetCurrencyColorHex("CRY") + ">" + licenseCost + " " + "CRY" + "</color></b>";

			UIGlobalDialogWindow.GlobalDialog(title, description, LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("activate").ToUpper(), null, () =>
			{
				UIGlobalOverlayProcessing.Show(LocalizationManager.GetTermTranslation("hangar-data-processing"), 1f, () =>
				{
					BackendManager.License(licenseId, _exception =>
					{
						UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("error").ToUpper(), LocalizationManager.GetTermTranslation(_exception.Message), LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("retry").ToUpper(),
						() =>
						{
							UIGlobalOverlayProcessing.Show(0f, null);
						},
						() =>
						{
							// Retry re-runs the whole flow, including the balance check and the
							// confirmation. The overlay is hidden first, since cancelling that
							// dialog leaves it as it is.
							UIGlobalOverlayProcessing.Show(0f, null);
							License(licenseId);
						});
					}, _character =>
					{

						var eventAttributes = new Dictionary<string, object>();
						eventAttributes.Add("id", licenseId);
						eventAttributes.Add("currency", "License");
						eventAttributes.Add("price", licenseCost);
						AppMetrica.Instance.ReportEvent("Buy License", eventAttributes);

						BackendManager.UpdateProfileData(_character);
						Hangar.UpdateHangarInfo(() =>
						{
							UIGlobalOverlayProcessing.Show(0f, null);
						});

					});
				});
			});
		}
		else
		{
			AppMetrica.Instance.ReportEvent("Purchase license not enought " + "CRY");
			UIGlobalDialogWindow.GlobalDialog(LocalizationManager.GetTermTranslation("not-enough").ToUpper() + " " + "CRY", LocalizationManager.GetTermTranslation("do-you-want-to-get-cry") + "?",
				LocalizationManager.GetTermTranslation("cancel").ToUpper(), LocalizationManager.GetTermTranslation("get-cry").ToUpper(), null,
				() =>
				{
					ShowCRY();
				});
		}
	}
}
