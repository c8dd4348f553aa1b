/*
 * Drives the hangar's menu layer. It holds the ship list, shipyard, outfitting, module and
 * confirmation windows, and shows a dimmed loading overlay during networking and request phases.
 * Buy and sell actions go through a confirmation window to UserManager. The instance registers as
 * a static singleton in Awake and hooks UserManager and GameNetworking events there, unhooking
 * them in OnDestroy. Most Open* methods share one pattern: dim the screen, initialize a window
 * with a callback, then open it and fade the overlay once the window is ready. Buy checks refuse
 * an occupied slot and the ship sale refuses an empty one before any confirmation is shown.
 */
using UnityEngine;

public class HangarUIManager : MonoBehaviour {

	public static HangarUIManager Instance { get; private set; }

	public UIShipList uIShipList;
	public UIShipyardWindow uIShipyardWindow;
	public UIOutfittingWindow uIOutfittingWindow;
	public UIModulesWindow uIModulesWindow;
	public UIModuleWindow uIModuleWindow;
	public UISubmitWindow uISubmitWindow;

	public UIPlayerStatistic uIPlayerStatistic;
	
	public void Awake() {
		// Only the first instance subscribes, and OnDestroy unsubscribes only for that instance,
		// so handlers attach once and are released with it.
		if(Instance == null) {
			Instance = this;
			UserManager.ShipSetsChangeEvent += UpdateShipButtonsList;

			GameNetworking.SearchMatchesEvent += SearchMatchesLoader;
			GameNetworking.CreateMatchEvent += CreateMatchLoader;
			GameNetworking.ConnectingEvent += ConnectingLoader;
			GameNetworking.ConnectedEvent += ConnectedLoader;
		}
	}
	
	public void OnDestroy() {
		if(Instance == this) {
			UserManager.ShipSetsChangeEvent -= UpdateShipButtonsList;
			GameNetworking.SearchMatchesEvent -= SearchMatchesLoader;
			GameNetworking.CreateMatchEvent -= CreateMatchLoader;
			GameNetworking.ConnectingEvent -= ConnectingLoader;
			GameNetworking.ConnectedEvent -= ConnectedLoader;
			Instance = null; 
		}
	}

	// Use this for initialization
	public void Start () {
		Init();
	}
	
	public void Init() {
		// On a server the hangar UI is not set up at all.
		if(ApplicationManager.Instance.isServer){
			return;
		}
		// The ship list is rebuilt from the user's local ship sets at once. Player statistics
		// refresh only after FetchFullCharacterData succeeds; failures go to
		// ApplicationManager.OnError.
		uIShipList.Init(UserManager.Instance.userInfo.shipSets, null);

		BackendManager.FetchFullCharacterData(ApplicationManager.OnError, delegate(HttpFullCharacter fullCharacter) {
			UpdateUIPlayerInfo();
		});
	}

	public void UpdateUIPlayerInfo()
	{
		uIPlayerStatistic.UpdateStatistic();
	}

	/// <summary>
	/// Handler for UserManager.ShipSetsChangeEvent. It rebuilds the whole list and refetches
	/// character data the same way Init does.
	/// </summary>
	public void UpdateShipButtonsList(string id)
	{
		uIShipList.Init(UserManager.Instance.userInfo.shipSets, null);

		BackendManager.FetchFullCharacterData(ApplicationManager.OnError, delegate(HttpFullCharacter fullCharacter) {
			UpdateUIPlayerInfo();
		});
	}
	
	/// <summary>
	/// Each loader method maps one process phase to a localization term for the overlay label.
	/// </summary>
	public void HangarLoader() {
		ShowLoader("hangar-loader-process");
	}
	
	public void SearchMatchesLoader() {
		ShowLoader("search-matches-process");
	}

	public void CreateMatchLoader() {
		ShowLoader("create-match-process");
	}

	public void ConnectingLoader() {
		ShowLoader("connecting-process");
	}
	public void ConnectedLoader() {
		ShowLoader("waiting-for-a-players-process");
	}
	/// <summary>
	/// Request start and completion drive one shared overlay: a start shows it and a completion
	/// hides it.
	/// </summary>
	public void OnRequestStart(WWW request) {
		ShowLoader("user_data_processing");
	}
		
	public void OnRequestError(HttpError error) {
		UIInfoWindow.Instance.Init(error.error);
	}

	public void OnRequestComplete(WWW request) {
		HideLoader();
	}

	/// <summary>
	/// The screen dims to black at 0.8 alpha, and the label text is the I2 translation of the given
	/// term.
	/// </summary>
	public void ShowLoader(string descriptionCode) {
		SceneFadeInOut.Instance.FadeTo(new Color(0,0,0, 0.8f));
		UILoader.Instance.SetLabelText(I2.Loc.LocalizationManager.GetTermTranslation(descriptionCode));
		UILoader.Instance.ShowLoader(true);
	}
	
	/// <summary>
	/// The fade texture is disabled only after the fade to clear finishes, so it keeps covering the
	/// screen during the fade. The loader widget hides at once.
	/// </summary>
	public void HideLoader() {
		SceneFadeInOut.Instance.FadeTo(Color.clear, delegate{
			SceneFadeInOut.Instance.EnableTexture(false);
		});
		UILoader.Instance.ShowLoader(false);
	}
	
	/// <summary>
	/// The screen stays dimmed while the window initializes. Opening and un-dimming happen in the
	/// Init callback, so if that callback never runs the overlay stays up.
	/// </summary>
	public void OpenShipyardWindow() {
		SceneFadeInOut.Instance.FadeTo(new Color(0,0,0, 0.8f));
		uIShipyardWindow.Init(BackendManager.GetAllShips(), delegate{
			uIShipyardWindow.Open();
			SceneFadeInOut.Instance.FadeTo(Color.clear, delegate{
				SceneFadeInOut.Instance.EnableTexture(false);
			});
		});
	}

	public void CloseShipyardWindow() {
		uIShipyardWindow.Close();
	}
	
	/// <summary>
	/// Weapon and subsystem pickers share uIModulesWindow; the module list and WindowType decide
	/// which kind it shows.
	/// </summary>
	public void OpenWeaponsWindow(int weaponSlotId, bool enableSellButton) {
		SceneFadeInOut.Instance.FadeTo(new Color(0,0,0, 0.8f));
		uIModulesWindow.Init(weaponSlotId, BackendManager.GetWeaponModules(), UIModulesWindow.WindowType.wepons, enableSellButton, 
			delegate{
				uIModulesWindow.Open();
				SceneFadeInOut.Instance.FadeTo(Color.clear, delegate{
					SceneFadeInOut.Instance.EnableTexture(false);
				});
			});
	}

	public void OpenSubsystemsWindow(int subsystemSlotId, bool enableSellButton) {
		SceneFadeInOut.Instance.FadeTo(new Color(0,0,0, 0.8f));
		uIModulesWindow.Init(subsystemSlotId, BackendManager.GetSubsystemModules(), UIModulesWindow.WindowType.subsystems, enableSellButton,
			delegate{
				uIModulesWindow.Open();
				SceneFadeInOut.Instance.FadeTo(Color.clear, delegate{
					SceneFadeInOut.Instance.EnableTexture(false);
				});
			});
	}

	
	public void CloseModulesWindow() {
		uIModulesWindow.Close();
	}

	//outfitting
	public void OpenCurrentShipOutfittingWindow() {
		OpenOutfittingWindow(UserManager.Instance.GetCurrentShipSet(), true);
	}
	
	/// <summary>
	/// Null sets and sets holding the empty-ship placeholder open nothing.
	/// </summary>
	public void OpenOutfittingWindow(HttpShipset shipSetInfo, bool enableSellButton) {
		if(shipSetInfo == null || BackendManager.GetShip(shipSetInfo.shipId).name == "empty-ship")
		{
			return;
		}
		SceneFadeInOut.Instance.FadeTo(new Color(0, 0, 0, 0.8f));
		uIOutfittingWindow.Init(shipSetInfo, enableSellButton,
		delegate {
			uIOutfittingWindow.Open();
			SceneFadeInOut.Instance.FadeTo(Color.clear, delegate {
				SceneFadeInOut.Instance.EnableTexture(false);
			});
		});
	}

	public void CloseOutfittingWindow() {
		uIOutfittingWindow.Close();
	}

	//module window

	public void OpenModuleWindow(string moduleId, int moduleSlotId, UIModulesWindow.WindowType wType, bool enableSellButton) {
		// Unknown ids return before any fade. This window initializes without a callback, so it
		// opens and fades back in the same call.
		HttpModule httpModuleInfo = BackendManager.GetModule(moduleId);
		if(httpModuleInfo == null) {
			return;
		}
		SceneFadeInOut.Instance.FadeTo(new Color(0,0,0, 0.8f));
		uIModuleWindow.Init(moduleSlotId, httpModuleInfo, wType, enableSellButton);
		uIModuleWindow.Open();
		SceneFadeInOut.Instance.FadeTo(Color.clear, delegate{
			SceneFadeInOut.Instance.EnableTexture(false);
		});
	}

	public void CloseModuleWindow() {
		uIModuleWindow.Close();
	}

	/// <summary>
	/// The confirmation window receives submit, which the buy and sell methods use to run their
	/// UserManager action.
	/// </summary>
	public void OpenSubmitWindow(string message, System.Action submit) {
		uISubmitWindow.Init(message, submit);
	}

	public void CloseSubmitWindow() {
		uISubmitWindow.Close();
	}

	public void BuyShip(string shipSlotId, HttpShipset shipSetInfo)
	{
		BuyShip(shipSlotId, shipSetInfo, null);
	}

	public void BuyShip(string shipSlotId, HttpShipset shipSetInfo, System.Action submit)
	{
		// The check reads the user's current ship set, not shipSlotId. Buying is refused when that
		// set is missing or holds a real ship, so only an empty-ship placeholder can receive a
		// purchase.
		if(UserManager.Instance.GetCurrentShipSet() == null ||  BackendManager.GetShip( UserManager.Instance.GetCurrentShipSet().shipId).name != "empty-ship")
		{
			Debug.LogFormat("{0} {1} - {2}: selected slot already in use", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
			string message = I2.Loc.LocalizationManager.GetTermTranslation("selected_slot_already_in_use");
			UIInfoWindow.Instance.Init(message);
			return;
		}
		
		string verb = I2.Loc.LocalizationManager.GetTermTranslation("buy");
		HttpShip shipInfo = BackendManager.GetShip(shipSetInfo.shipId);
		Debug.LogError(shipInfo.name);
		string itemName = Utilities.ItemNameToLocalizedName(shipInfo.name);
		string title = string.Format("{0} {1}?", verb, itemName);
		OpenSubmitWindow(title, delegate{
		// The purchase is sent by the set's name, and submit runs only after UserManager calls
		// back.
		UserManager.Instance.BuyShip (shipSetInfo.name, delegate {
			if (submit != null) {
		        submit();
			}});
		});
	}
	
	public void SellShip(string shipSlotId)
	{
		SellShip(shipSlotId, null);
	}

	public void SellShip(string shipSlotId, System.Action submit)
	{
		// The slot is looked up by shipSlotId; a slot holding the empty-ship placeholder has
		// nothing to sell.
		HttpShipset shipSetInfo = UserManager.Instance.GetShipSet(shipSlotId);
		if( BackendManager.GetShip( shipSetInfo.shipId).name == "empty-ship")
		{
			Debug.LogFormat("{0} {1} - {2}: selected slot is empty", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
			string message = I2.Loc.LocalizationManager.GetTermTranslation("selected_slot_is_empty");
			UIInfoWindow.Instance.Init(message);
			return;
		}
		string verb = I2.Loc.LocalizationManager.GetTermTranslation("sell");
		HttpShip shipInfo = BackendManager.GetShip(shipSetInfo.shipId);
		// The title here uses the raw term translation of the ship name rather than
		// Utilities.ItemNameToLocalizedName.
		string itemName = I2.Loc.LocalizationManager.GetTermTranslation(shipInfo.name);
		string title = string.Format("{0} {1}?", verb, itemName);
		OpenSubmitWindow(title, delegate{
		    UserManager.Instance.SellShip (delegate {
			if (submit != null) {submit();}});
		});
	}

	public void BuyModule(int moduleSlotId, HttpModule moduleInfo, UIModulesWindow.WindowType wType, string shipSetId, System.Action submit)
	{
		bool slotIsNotEmpty = false;

		// isWeapon picks which array of the chosen ship set is indexed with moduleSlotId, so the
		// index must be valid for that array. A slot counts as free only when its module is the
		// empty-weapon or empty-subsystem placeholder.
		if(moduleInfo.isWeapon)
		{
			slotIsNotEmpty = !BackendManager.GetModule(UserManager.Instance.userInfo.GetShipSet(shipSetId)
				.weapons[moduleSlotId]).name.Equals("empty-weapon");
		}
		else
		{
			slotIsNotEmpty = !BackendManager.GetModule(UserManager.Instance.userInfo.GetShipSet(shipSetId)
				.subsystems[moduleSlotId]).name.Equals("empty-subsystem");
		}
		if(slotIsNotEmpty)
		{
			Debug.LogFormat("{0} {1} - {2}: selected slot already in use", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
			string message = I2.Loc.LocalizationManager.GetTermTranslation("selected_slot_already_in_use");
			UIInfoWindow.Instance.Init(message);
			return;
		}

		string verb = I2.Loc.LocalizationManager.GetTermTranslation("buy");
		string itemName = Utilities.ItemNameToLocalizedName(moduleInfo.name);
		string title = string.Format("{0} {1}?", verb, itemName);
		OpenSubmitWindow(title, delegate{
			// The module is bought by its _id into moduleSlotId. shipSetId is used only for the
			// occupancy check.
			UserManager.Instance.BuyModule(moduleInfo._id, moduleSlotId, delegate{
				if (submit != null) { submit(); }
			});
		});
	}
	
	/// <summary>
	/// No occupancy check is made. The bool passed to UserManager.SellModule is true only for
	/// WindowType.wepons.
	/// </summary>
	public void SellModule(int moduleSlotId, HttpModule moduleInfo, UIModulesWindow.WindowType wType, System.Action submit)
	{
		string verb = I2.Loc.LocalizationManager.GetTermTranslation("sell");
		string itemName = Utilities.ItemNameToLocalizedName(moduleInfo.name);
		string title = string.Format("{0} {1}?", verb, itemName);
		OpenSubmitWindow(title, delegate{
			UserManager.Instance.SellModule(moduleSlotId, wType == UIModulesWindow.WindowType.wepons, delegate{
				if (submit != null) { submit(); }
			});
		});
	}
}
