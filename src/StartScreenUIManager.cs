using System;
using System.Collections;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Panels of the old start screen: the intro, the info for players and the push settings.
/// </summary>
public class StartScreenUIManager : MonoBehaviour
{
	public static StartScreenUIManager Instance { get; private set; }

	public SceneFadeInOut fade;

	public UIElement logo;

	public UIElement infoForPlayer;

	public UIActionButton infoForPlayerButton;

	public UINotificationSettings pushSettings;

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

	/// <summary>
	/// The callback runs once the logo is shown.
	/// </summary>
	public void StartUI(Action callback)
	{
		logo.Show(0f, callback);
	}

	public void ShowInfoForPlayer(float delay, Action<Hashtable> callback)
	{
		infoForPlayerButton.SetText(LocalizationManager.GetTermTranslation("ok"));
		infoForPlayerButton.SetCallback(callback);
		infoForPlayer.Show(delay);
		infoForPlayerButton.Show(delay + 0.3f);
	}

	public void HideInfoForPlayer(Action callback)
	{
		infoForPlayerButton.Hide(0f);
		infoForPlayer.Hide(0.3f, callback);
	}

	/// <summary>
	/// The toggles start from the user's tags; the accept button only calls back, and the caller
	/// hides the panel.
	/// </summary>
	public void ShowNotificationSettings(Action callback)
	{
		pushSettings.Configure(UserManager.Instance.tags);
		pushSettings.ConfigureAcceptButton(LocalizationManager.GetTermTranslation("ok"), true, string.Empty, buttonParams =>
		{
			callback();
		});
		pushSettings.Show(0f);
	}

	public void HidePushNotificationSettings(float delay, Action callback)
	{
		pushSettings.Hide(delay, callback);
	}
}
