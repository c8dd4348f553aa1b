using System;
using System.Collections;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Coordinator of the old hangar menu. It switches the screens by menu state, passes user and ship
/// updates to the widgets and opens the ship and module lists.
/// </summary>
public class UIMainMenuController : MonoBehaviour
{
	public static UIMainMenuController Instance { get; private set; }

	public UINotification notification;

	public SceneFadeInOut fade;

	public HangarCamera hangarCamera;

	/// <summary>
	/// Each screen is active while the state shares a flag with its menuState.
	/// </summary>
	public UIMenuController[] menus;

	public UIPlayerScreen playerScreen;

	public UIShipInfoOld shipWidget;

	public UIModuleInfoOLD moduleWidget;

	public UIShipsList shipsList;

	public UIModulesList modulesList;

	/// <summary>
	/// Set while a ship or module from a list is shown in place of the installed one.
	/// </summary>
	public bool isShipChanged { get; set; }

	public bool isModuleChanged { get; set; }

	public MainMenuState mainMenuState { get; private set; }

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
	}

	public void SwitchPanels(UIMenuController.MenuState state)
	{
		Debug.LogFormat("{0} {1} - {2}: switch panels, state - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, state);

		foreach (UIMenuController menu in menus)
		{
			menu.gameObject.SetActive((menu.menuState & state) != 0);
		}

		hangarCamera.OnMenuStateSwitch(state);
	}

	/// <summary>
	/// stateCode is the number of a MenuState or of a MainMenuState. MainMenuState codes lie above
	/// the MenuState flags, so one parse tells them apart.
	/// </summary>
	public void OnMenuStateChange(string stateCode)
	{
		int code = int.Parse(stateCode);

		if (code >= (int)MainMenuState.PilotOffline)
		{
			mainMenuState = (MainMenuState)code;
			Debug.LogFormat("{0} {1} - {2}: main menu state - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, mainMenuState);
			return;
		}

		SwitchPanels((UIMenuController.MenuState)code);
	}

	public void OnUserInfoUpdate(UserInfo info)
	{
		playerScreen.SetInfo(info);
	}

	public void OnShipUpdate(HttpShipset set)
	{
		shipWidget.isBuy = false;
		shipWidget.CalculateStats(set, set.shipId);
	}

	public void OnBattleInfoButton(string battleId)
	{
		UIDetailedBattleResult.Instance.Open(UserManager.Instance.userInfo.GetBattle(battleId));
	}

	public void OnDetailedInfo(string title, string text)
	{
		notification.ShowFullNotification("<b>" + title + "</b>\n" + text, LocalizationManager.GetTermTranslation("ok"), "ok", buttonParams =>
		{
			notification.Hide();
		}, null, null, null);
	}

	public void ShowModulesList(UIModuleActionButton.ButtonType type)
	{
		modulesList.gameObject.SetActive(true);
		modulesList.Init(OnBackButtonPressed, type, OnListButtonPressed, null);
	}

	public void ShowShipsList(UIModuleActionButton.ButtonType type)
	{
		shipsList.gameObject.SetActive(true);
		shipsList.Init(OnShipsBackButtonPressed, OnListButtonPressed, null);
		SwitchPanels(UIMenuController.MenuState.shipyard);
	}

	public void OnBackButtonPressed(Hashtable p)
	{
		modulesList.RemoveButtons();
		modulesList.gameObject.SetActive(false);
	}

	public void OnShipsBackButtonPressed(Hashtable p)
	{
		shipsList.RemoveButtons();
		shipsList.gameObject.SetActive(false);
		SwitchPanels(UIMenuController.MenuState.garage);
	}

	/// <summary>
	/// A list button's "params" holds the ship or module id; the widget then offers it for sale.
	/// </summary>
	public void OnListButtonPressed(UIModuleActionButton.ButtonType type, Hashtable p)
	{
		string id = p["params"].ToString();

		if (type == UIModuleActionButton.ButtonType.ship)
		{
			isShipChanged = true;
			shipWidget.isBuy = true;
			shipWidget.CalculateStats(UserManager.Instance.GetCurrentShipSet(), id);
		}
		else
		{
			isModuleChanged = true;
			moduleWidget.Configure(type, BackendManager.GetModule(id), true, null);
		}
	}
}
