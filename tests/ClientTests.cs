using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using LitJson;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Frames;

/// <summary>
/// The client's startup chain (boot, init, start-screen, up to the load of the hangar) against the server
/// stand-ins, and the rules it rests on: the guest path after a failed sign-in, the cached catalogue kept on a
/// 304 answer, and ApplicationManager.OnError's retry, update and exit branches.
/// </summary>
public class ClientTests
{
	const string SHIP_ID = "57c2b796555c3588345afd95";

	[SetUp]
	public void CleanWorld()
	{
		Clean();
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString("tutorial", "true");
	}

	/// <summary>
	/// Ends an earlier client run: what it left alive across scene loads (the services with their matchmaking
	/// socket, the overlay canvas) is destroyed, so that the next load of boot or init starts afresh.
	/// </summary>
	public static void Clean()
	{
		// The dispatcher stays: a closing socket's thread still hands its events to it, and throws without one.
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
			if (go.transform.parent == null && go.GetComponent<UnityMainThreadDispatcher>() == null)
				UnityEngine.Object.Destroy(go);
		// The closed socket's thread hands its last events over a moment later: they are delivered while no one
		// listens, not to the next test's GameNetworking.
		for (int frame = 0; frame < 10; frame++)
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(10);
		}
	}

	[TearDown]
	public void RestoreSettings()
	{
		Environment.SetEnvironmentVariable("STANDIN_SIGNIN_FAILS", null);
		Startup.SetField(Startup.serverSettings, "backendHost", StandIns.backend);
		// No socket of this fixture outlives it.
		Clean();
	}

	[Test]
	public void ClientGoesFromBootToTheHangar()
	{
		int logged = Logger.log.Length;
		SceneManager.LoadScene("boot");
		Press("UIPrivacyPolicyWindow");
		RunUntil(() => SceneManager.GetActiveScene().name == "hangar");

		Assert.IsTrue(PlayerPrefs.HasKey("PrivacyPolicy"));
		Assert.IsTrue(PlayerPrefs.HasKey(StandIns.backend + "/data/game"));
		Assert.IsTrue(BattlesClient.Instance.Connected);
		JsonNode state = StandIns.State();
		Assert.IsTrue(state["characters"].AsArray().Any(c => (string)c["accessToken"] == BackendManager.auth.accessToken));
		Assert.GreaterOrEqual((int)state["matchmaking"]["playersOnline"], 1);
		// The log is kept for the support form.
		StringAssert.Contains("Loading hangar process", Logger.log.ToString(logged, Logger.log.Length - logged));
	}

	[Test]
	public void AMatchmakingMessageWithBracesInsideComesWhole()
	{
		SceneManager.LoadScene("boot");
		Press("UIPrivacyPolicyWindow");
		string said = null;
		bool verified = false;
		Action<BattlesChatMessage> onChat = message => said = message.message;
		Action<BattlesStatusMessage> onStatus = message => verified = true;
		BattlesClient.chatEvent += onChat;
		BattlesClient.statusEvent += onStatus;
		try
		{
			// Once verified, the stand-in sends the chat back to every player.
			RunUntil(() => verified);
			BattlesClient.Instance.Chat("{gg}");
			RunUntil(() => said != null, 600);
			Assert.AreEqual("{gg}", said);
		}
		finally
		{
			BattlesClient.chatEvent -= onChat;
			BattlesClient.statusEvent -= onStatus;
		}
	}

	[Test]
	public void AReconnectAfterADropSendsTheVerificationFirst()
	{
		if (UnityEngine.Object.FindObjectsOfType<UnityMainThreadDispatcher>().Length == 0)
			new GameObject("dispatcher").AddComponent<UnityMainThreadDispatcher>();
		BattlesClient client = new GameObject("matchmaking").AddComponent<BattlesClient>();
		client.Init(new HttpAuth("token"));
		var server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		server.Start();
		try
		{
			int port = ((System.Net.IPEndPoint)server.LocalEndpoint).Port;
			// A server that answers with a status and drops the connection.
			client.Connect("127.0.0.1", port);
			using (var peer = server.AcceptTcpClient())
			{
				peer.GetStream().Write(System.Text.Encoding.UTF8.GetBytes("{\"messageType\":1,\"playersOnline\":1}"));
				RunUntil(() => client.Connected);
			}
			RunUntil(() => !client.Connected);
			client.Connect("127.0.0.1", port);
			using (var peer = server.AcceptTcpClient())
			{
				RunUntil(() => peer.Available >= 16);
				var first = new byte[16];
				int read = peer.GetStream().Read(first, 0, first.Length);
				StringAssert.StartsWith("{\"messageType\":0", System.Text.Encoding.UTF8.GetString(first, 0, read));
			}
		}
		finally
		{
			server.Stop();
		}
	}

	[Test]
	public void FailedSignInGoesOnAsGuestWhoCannotPurchase()
	{
		PlayerPrefs.SetInt("PrivacyPolicy", 1);
		Environment.SetEnvironmentVariable("STANDIN_SIGNIN_FAILS", "1");
		HttpAuth before = BackendManager.auth;
		SceneManager.LoadScene("init");
		Assert.AreEqual(Term("sign-in-as-guest"), Press("UIGlobalDialogWindow"));
		Press("UIGlobalDialogWindow");
		RunUntil(() => BackendManager.auth != before);

		Assert.IsTrue(ApplicationManager.Instance.isGuest);
		JsonNode character = StandIns.State()["characters"].AsArray().First(c => (string)c["accessToken"] == BackendManager.auth.accessToken);
		StringAssert.StartsWith("Guest-", (string)character["character"]["name"]);

		// A guest's real-money purchase is refused before the store is asked.
		RunUntil(() => SceneManager.GetActiveScene().name == "hangar" && UIStore.Instance != null);
		ConsoleDevice.Enqueue("store ShowFromHangar");
		RunUntil(() => GameObject.Find("offer-540cry") != null);
		ConsoleDevice.Enqueue("offer-540cry Purchase");
		RunUntil(() => Shown("UIGlobalDialogWindow"));
		Assert.AreEqual(I2.Loc.LocalizationManager.GetTermTranslation("not-auth-purchase"), Dialog("UIGlobalDialogWindow").contentText.text);
	}

	[Test]
	public void NotModifiedCatalogueIsTakenFromTheCache()
	{
		Services();
		string key = StandIns.backend + "/data/game";
		HttpFullGameData fetched = null;
		BackendManager.FetchFullGameData(e => Assert.Fail(e.Message), data => fetched = data);
		RunUntil(() => fetched != null);
		Assert.IsNotEmpty(JsonMapper.ToObject<HttpFullGameData>(PlayerPrefs.GetString(key)).etag);

		// Same etag, other contents: only a cached copy can carry the new name.
		string cached = PlayerPrefs.GetString(key).Replace("\"_id\":\"" + SHIP_ID + "\"", "\"_id\":\"" + SHIP_ID + "\",\"name\":\"cached-ship\"");
		PlayerPrefs.SetString(key, cached);
		fetched = null;
		BackendManager.FetchFullGameData(e => Assert.Fail(e.Message), data => fetched = data);
		RunUntil(() => fetched != null);

		Assert.AreEqual("cached-ship", BackendManager.GetShip(SHIP_ID).name);
		Assert.AreEqual(cached, PlayerPrefs.GetString(key));
	}

	[Test]
	public void BackendDownShowsRetryThatCarriesTheChainOn()
	{
		PlayerPrefs.SetInt("PrivacyPolicy", 1);
		Startup.SetField(Startup.serverSettings, "backendHost", "http://127.0.0.1:" + StandIns.FreePort());
		SceneManager.LoadScene("init");
		RunUntil(() => Shown("UIGlobalDialogWindow"));
		Assert.AreEqual(Term("retry"), Dialog("UIGlobalDialogWindow").actionButtonText.text);

		Startup.SetField(Startup.serverSettings, "backendHost", StandIns.backend);
		Press("UIGlobalDialogWindow");
		RunUntil(() => SceneManager.GetActiveScene().name == "hangar");
	}

	[Test]
	public void OnErrorRetriesOrExitsByMessage()
	{
		Services();
		UIDialogWindow dialog = Dialog("UIGlobalDialogWindow");
		int retries = 0;

		ApplicationManager.OnError(new Exception("InternalError"), () => retries++);
		Assert.AreEqual(Term("retry"), Press("UIGlobalDialogWindow"));
		RunUntil(() => retries == 1);

		// A message with no term shows the generic text with the message itself.
		ApplicationManager.OnError(new Exception("no-such-term"), () => retries++);
		Press("UIGlobalDialogWindow");
		StringAssert.EndsWith("(no-such-term)", dialog.contentText.text);
		RunUntil(() => retries == 2);
		RunUntil(() => !dialog.isOpen);

		// Without a retry the dialog offers only the exit, and the caller gets the exception back.
		Assert.Throws<Exception>(() => ApplicationManager.OnError(new Exception("unknown")));
		Assert.AreEqual(Term("exit"), dialog.actionButtonText.text);
	}

	[Test]
	public void WrongVersionOpensTheStorePage()
	{
		Services();

		ApplicationManager.OnError(new Exception("Wrong version"), () => Assert.Fail("no retry on a wrong version"));
		Assert.AreEqual(Term("update"), Press("UIGlobalDialogWindow"));

		RunUntil(() => AppMetrica.reports.Contains("event Open Google Play Link"));
	}

	[Test]
	public void HidingTheLoadingScreenWithNoSplashCallsBackOnce()
	{
		Services();
		int calls = 0;
		UIGlobalLoadingScreen.HideScreen(0.1f, () => calls++);
		RunUntil(() => calls > 0);
		for (int frame = 0; frame < 60; frame++)
			EngineLoop.RunFrame();
		Assert.AreEqual(1, calls);
	}

	// The persistent services of init with no start-screen chain running.
	static void Services()
	{
		SceneManager.LoadScene("init");
		EngineLoop.RunFrame();
		SceneManager.LoadScene("test-scene");
	}

	static string Term(string term)
	{
		return I2.Loc.LocalizationManager.GetTermTranslation(term).ToUpper();
	}

	static UIDialogWindow Dialog(string name)
	{
		return GameObject.Find(name).GetComponent<UIDialogWindow>();
	}

	static bool Shown(string name)
	{
		GameObject go = GameObject.Find(name);
		return go != null && go.GetComponent<UIDialogWindow>().isOpen && go.GetComponent<CanvasGroup>().alpha == 1f;
	}

	// Waits for the dialog to be fully open (a window ignores its buttons while it fades), types its action
	// button on the console and waits for the close to begin. Gives the button's text.
	static string Press(string name)
	{
		RunUntil(() => Shown(name));
		string button = Dialog(name).actionButtonText.text;
		ConsoleDevice.Enqueue(name + " OnActionButton");
		RunUntil(() => !Shown(name));
		return button;
	}
}
