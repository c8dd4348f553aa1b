using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;

/// <summary>
/// The client's scenes as the lost scene files held them: boot (the storage and expansion checks), init (the
/// persistent services and the overlay canvas with the global windows) and start-screen (the startup chain),
/// plus the resources their path loads.
/// </summary>
public static partial class Startup
{
	static partial void RegisterClient(string[] args)
	{
		// Only its presence is tested.
		Resources.Register("OBBCheck", new TextAsset("OBBCheck"));

		GameObject splash = GameObject.CreatePrefab("splash");
		splash.AddComponent<CanvasGroup>().alpha = 0f;
		splash.AddComponent<UISplash>();
		Resources.Register("ui/splash", splash);

		SceneManager.RegisterScene("boot", () =>
		{
			new GameObject("InitSceneController").AddComponent<InitSceneController>();
			Fade(null);
			Dialog<UIGlobalDialogWindow>(null);
		});
		SceneManager.RegisterScene("init", () => BuildInit(splash.GetComponent<UISplash>()));
		SceneManager.RegisterScene("start-screen", () => new GameObject("StartingManager").AddComponent<StartingManager>());
	}

	private static void BuildInit(UISplash splash)
	{
		// GameNetworking comes first: ApplicationManager's Awake reads its connection config and its Start
		// reads GameNetworking.Instance, which GameNetworking sets in its own Start.
		GameNetworking gameNetworking = new GameObject("GameNetworking").AddComponent<GameNetworking>();
		GameObject services = new GameObject("ApplicationManager");
		ApplicationManager applicationManager = services.AddComponent<ApplicationManager>();
		ConfigureHost(applicationManager, gameNetworking);
		SetField(services.AddComponent<BackendManager>(), "serverSettings", serverSettings);
		services.AddComponent<UserManager>();
		services.AddComponent<GoogleServiceManager>();
		SetField(services.AddComponent<BattlesClient>(), "serverSettings", serverSettings);
		new GameObject("Corousync").AddComponent<Corousync>();
		new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
		services.AddComponent<ResourceLoader>();
		services.AddComponent<ResourceBuildManager>();
		services.AddComponent<StoreManager>();
		services.AddComponent<AdsController>();
		AudioManager audio = services.AddComponent<AudioManager>();
		audio.audioMixer = new AudioMixer();
		// Slider 0..1 to decibels.
		audio.volumeCurve = new AnimationCurve(new Keyframe(0f, -80f), new Keyframe(1f, 0f));
		services.AddComponent<Logger>();
		services.AddComponent<SettingsManager>();
		services.AddComponent<VoiceController>();
		// The push service's console input, for the whole run.
		GameObject push = new GameObject("push");
		push.AddComponent<ConsolePush>();
		Object.DontDestroyOnLoad(push);

		Transform overlay = new GameObject("OverlayCanvas").transform;
		overlay.gameObject.AddComponent<UIOverlayManager>();
		Fade(overlay);

		UIGlobalLoadingScreen loading = Window<UIGlobalLoadingScreen>(overlay, 0f);
		loading.label = Child<Text>(loading.transform, "label");
		loading.loadingState = Child<Text>(loading.transform, "loadingState");
		loading.splash = new UISplash[] { splash };
		loading.uiTips = Child<Text>(loading.transform, "tips").gameObject.AddComponent<UITips>();

		Dialog<UIGlobalDialogWindow>(overlay);
		// Its label is its first child.
		Child<Text>(Window<UIGlobalOverlayProcessing>(overlay, 0f).transform, "label");
		Dialog<UIPrivacyPolicyWindow>(overlay);
		Dialog<UITutorialDialog>(overlay);
	}

	// The full-screen fade starts black: each scene fades in from it.
	private static void Fade(Transform parent)
	{
		UIGlobalScreenFade fade = Window<UIGlobalScreenFade>(parent, 1f);
		SetField(fade, "splashImage", fade.gameObject.AddComponent<Image>());
	}

	private static T Dialog<T>(Transform parent) where T : UIDialogWindow
	{
		T dialog = Window<T>(parent, 0f);
		dialog.labelText = Child<Text>(dialog.transform, "label");
		dialog.contentText = Child<Text>(dialog.transform, "content");
		dialog.actionButtonText = Child<Text>(dialog.transform, "actionButton");
		dialog.closeButtonText = Child<Text>(dialog.transform, "closeButton");
		dialog.actionButton = dialog.actionButtonText.gameObject;
		dialog.closeButton = dialog.closeButtonText.gameObject;
		dialog.gameObject.AddComponent<ConsoleScreen>();
		return dialog;
	}

	private static T Window<T>(Transform parent, float alpha) where T : Component
	{
		T window = Child<T>(parent, typeof(T).Name);
		window.gameObject.AddComponent<CanvasGroup>().alpha = alpha;
		return window;
	}

	private static T Child<T>(Transform parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent, false);
		return child.AddComponent<T>();
	}
}

/// <summary>
/// The screen of the console device: writes a dialog's texts when it opens, with the lines that press its buttons. A
/// dialog that closes and opens again with other texts in one frame (a notice after a choice) is written again.
/// </summary>
public class ConsoleScreen : MonoBehaviour
{
	private string m_shown;

	private void LateUpdate()
	{
		UIDialogWindow dialog = GetComponent<UIDialogWindow>();
		string shown = !dialog.isOpen ? null : string.Format("[screen] {0}: {1} | {2} | type \"{3} OnActionButton\" ({4}){5}", name, dialog.labelText.text, dialog.contentText.text, name,
			dialog.actionButtonText.text, dialog.closeButton.activeSelf && dialog.closeButtonText.text.Length > 0 ? string.Format(" or \"{0} OnCloseButton\" ({1})", name, dialog.closeButtonText.text) : "");
		if (shown == m_shown)
		{
			return;
		}
		m_shown = shown;
		if (shown != null)
		{
			Debug.Log(shown);
		}
	}
}

/// <summary>
/// The push service on the console device: `push Received <key> <value>` delivers a push that arrives while the game
/// runs, `push Opened <key> <value>` one that the player taps, to the handlers the game gave OneSignal.
/// </summary>
public class ConsolePush : MonoBehaviour
{
	public void Received(string data)
	{
		Push(data, false);
	}

	public void Opened(string data)
	{
		Push(data, true);
	}

	private static void Push(string data, bool opened)
	{
		string[] pair = data.Split(new[] { ' ' }, 2);
		OneSignal.Push(new Dictionary<string, object> { { pair[0], pair.Length > 1 ? pair[1] : "" } }, opened);
	}
}
