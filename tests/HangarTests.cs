/*
 * Drives the hangar through its UI in one long session: Type queues a console line and runs one
 * frame, RunFrames and the RunUntil conditions (from Frames) move the engine loop on, and the
 * assertions compare the client's copy in UserManager and BackendManager with the backend's
 * records read through StandIns.State(). EnterHangar clears the preferences, boots from the boot
 * scene and waits for the hangar's data and an idle overlay before any test runs. Every
 * confirmation or refusal passes through Answer, which reads the global dialog and presses one of
 * its buttons. Money moves on the backend through Give, which then refreshes the client, so both
 * copies agree at the next step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using I2.Loc;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Frames;

/// <summary>
/// The hangar's jobs, each from the public method its button calls (typed on the console device), by one signed-in
/// player against the server stand-ins. The tests run in order as one session of that player; each one leaves the
/// player with the one real ship (the scout) selected and the outfitting closed.
/// </summary>
[TestFixture]
public class HangarTests
{
	/// <summary>
	/// One client for all of PushBattle's posts to the backend.
	/// </summary>
	static readonly HttpClient http = new HttpClient();
	/// <summary>
	/// Money and the header checks format numbers with this culture's N0 grouping, so expected
	/// amounts are built the way the dialogs and labels group digits.
	/// </summary>
	static readonly CultureInfo ru = CultureInfo.CreateSpecificCulture("ru");
	/// <summary>
	/// Filled by OnLog only after the hangar is entered, and read by Logged; every access, the
	/// clear in the social test too, holds its lock.
	/// </summary>
	readonly List<string> log = new List<string>();

	[OneTimeSetUp]
	public void EnterHangar()
	{
		// Wipes every preference so nothing from an earlier run or fixture steers startup; only
		// the keys set next are present when the boot scene loads.
		PlayerPrefs.DeleteAll();
		// Not a first run (no tutorial), the privacy policy already accepted, and no tutorial hints over the screens.
		PlayerPrefs.SetString("tutorial", "true");
		PlayerPrefs.SetInt("PrivacyPolicy", 1);
		foreach (string hint in new[] { "outfitting-main", "outfitting-configuring", "outfitting-ships", "outfitting-weapons", "outfitting-subsystems",
			"pilotscommunity-squad", "pilotscommunity-friends", "pilotscommunity-globaltop", "pilotscommunity-weeklytournament", "pilotscommunity-clans",
			"character-main", "character-stats", "character-achievements" })
		{
			PlayerPrefs.SetString("tutorial-" + hint, "");
		}
		// The handler is added before the scene load so a completion raised anywhere in the boot
		// chain is caught, and removed once the hangar is up.
		bool processed = false;
		Action onProcessed = () => processed = true;
		Hangar.onDataProcessComplete += onProcessed;
		// The client chain from the start (boot > init > start-screen > hangar), in a world as fresh as a new
		// process: no services left by an earlier fixture, and the hangar not yet entered.
		ClientTests.Clean();
		// If that private static field is renamed, GetField returns null and this line throws a
		// NullReferenceException before the boot starts.
		typeof(Hangar).GetField("isFirstLaunch", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, true);
		SceneManager.LoadScene("boot");
		// All three must hold together: the completion was seen, the active scene is the hangar,
		// and the processing overlay is gone or fully transparent.
		RunUntil(() => processed && SceneManager.GetActiveScene().name == "hangar" && Overlay() == 0f, 6000, "the hangar with its data");
		Hangar.onDataProcessComplete -= onProcessed;
		// Subscribed only now, so messages from the boot never reach the log.
		Application.logMessageReceived += OnLog;
	}

	[OneTimeTearDown]
	public void Leave()
	{
		// Matches the subscription at the end of EnterHangar.
		Application.logMessageReceived -= OnLog;
		// No socket of this fixture outlives it.
		ClientTests.Clean();
	}

	[TearDown]
	public void NoDialogLeftOpen()
	{
		// A dialog still open would satisfy the next test's Answer at once and hand back its stale
		// text, so the test that left it open fails here.
		Assert.That(Find<UIGlobalDialogWindow>("UIGlobalDialogWindow").isOpen, Is.False, "a dialog left open");
	}

	/// <summary>
	/// Only the message is kept; the stack trace and log type are dropped, so Logged can match on
	/// the message's start alone.
	/// </summary>
	void OnLog(string message, string stackTrace, LogType type)
	{
		lock (log)
		{
			log.Add(message);
		}
	}

	// ------------------------------------------------------------------------------------------------ jobs

	[Test, Order(1)]
	public void EntryLoadsTheHeaderTheShipAndEveryDataSet()
	{
		// The backend's record for this player's access token; the header's name label must show
		// its name.
		JsonNode character = Character()["character"];
		Assert.That(Find<UICharacterPanel>("character-panel").nameLabel.text, Is.EqualTo((string)character["name"]));
		Assert.That(HangarShipBuilder.loadedShip, Is.Not.Null);
		// The loaded ship model must hang under the "ship-mount" object.
		Assert.That(HangarShipBuilder.loadedShip.transform.parent.name, Is.EqualTo("ship-mount"));
		Assert.That(HangarShipBuilder.loadedHttpShip.shipId, Is.EqualTo(UserManager.Instance.GetCurrentShipSet().shipId));

		// A full refresh raises every data event again, the transactions too.
		var seen = new List<string>();
		Action<HttpCharacter> onCharacter = c => seen.Add("character");
		Action<HttpBattleStatisticTop> onTop = t => seen.Add("top");
		Action<HttpShipsets> onShipsets = s => seen.Add("shipsets");
		Action<HttpTransactions> onTransactions = t => seen.Add("transactions");
		Action<HttpBattles> onBattles = b => seen.Add("battles");
		Hangar.onCharacterDataEvent += onCharacter;
		Hangar.onGlobalTopBattleStatisticDataEvent += onTop;
		Hangar.onShipsetsDataEvent += onShipsets;
		Hangar.onTransactionsDataEvent += onTransactions;
		Hangar.onBattlesDataEvent += onBattles;
		try
		{
			Refresh(true);
		}
		finally
		{
			Hangar.onCharacterDataEvent -= onCharacter;
			Hangar.onGlobalTopBattleStatisticDataEvent -= onTop;
			Hangar.onShipsetsDataEvent -= onShipsets;
			Hangar.onTransactionsDataEvent -= onTransactions;
			Hangar.onBattlesDataEvent -= onBattles;
		}
		// SupersetOf lets an event fire more than once or other names appear; each of the five
		// only has to be seen.
		Assert.That(seen, Is.SupersetOf(new[] { "character", "top", "shipsets", "transactions", "battles" }));
		Assert.That(UserManager.Instance.userInfo.credits, Is.EqualTo((int)character["credits"]));
		// The client holds as many ship sets as the backend lists.
		Assert.That(UserManager.Instance.userInfo.shipSets.Length, Is.EqualTo(Character()["shipsets"].AsArray().Count));
	}

	[Test, Order(2)]
	public void ShipsetsBuyASlotSelectItAndAreRefusedWhenShort()
	{
		// Gives 500 CRY and 100000 CR, enough for the slot at either price checked next.
		Give(500, 100000);
		OpenOutfitting();
		int count = UserManager.Instance.userInfo.shipSets.Length;
		Type("outfitting BuyNewShipset");
		// With fewer than two sets the next slot is priced in CR, otherwise in CRY; for example,
		// with one set the dialog must mention "100 000 CR".
		StringAssert.Contains(count < 2 ? "100 000 CR" : "500 CRY", Answer("OnActionButton"));
		RunUntil(() => UserManager.Instance.userInfo.shipSets.Length == count + 1 && Overlay() == 0f, what: "the new slot");
		Assert.That(Character()["shipsets"].AsArray().Count, Is.EqualTo(count + 1));

		// The new slot is appended, so it sits at the old count.
		HttpShipset slot = UserManager.Instance.userInfo.shipSets[count];
		SelectShipset(count);
		Assert.That((string)Character()["character"]["currentShipSetId"], Is.EqualTo(slot._id));

		// No CRY left: the next slot (500 CRY) is refused and the store opens on the CRY tab.
		Give(-UserManager.Instance.userInfo.crystallit, 0);
		Type("outfitting BuyNewShipset");
		// The first dialog is the purchase confirmation; the refusal only comes after it is
		// confirmed.
		Answer("OnActionButton");
		StringAssert.StartsWith(Term("not-enough").ToUpper() + " CRY", Answer("OnActionButton"));
		RunUntil(() => UIStore.Instance.isOpen && Alpha("cry") == 1f, what: "the store's CRY tab");
		// The refused purchase added no set on the backend.
		Assert.That(Character()["shipsets"].AsArray().Count, Is.EqualTo(count + 1));
		Type("store Hide");
		RunFrames(30);

		// Set 0 is made current again before closing, as CloseOutfitting asserts.
		SelectShipset(0);
		CloseOutfitting();
	}

	[Test, Order(3)]
	public void ShipsBrowseCompareBuyReplaceSellAndTheOnlyShipIsKept()
	{
		OpenOutfitting();
		// With a single real ship, selling is refused before any request.
		Type("outfitting SellShip");
		StringAssert.Contains(Term("cantSellOneShip"), Answer("OnActionButton"));

		// The only ship replaced from its hull label: the scout is sold at its price less the sell tax, then the viper is
		// bought into the same set.
		int credits = (int)Character()["character"]["credits"];
		// Replacing the only ship sells the scout for 7000 (its 10000 price less the 30% tax) and
		// buys the viper for 60000, a net change of -53000 on the backend.
		string dialog = BuyShip("scout", "viper");
		StringAssert.Contains("+" + Money(7000) + " CR", dialog);
		StringAssert.Contains("-" + Money(60000) + " CR", dialog);
		Assert.That((int)Character()["character"]["credits"], Is.EqualTo(credits + 7000 - 60000));
		// The backend's set 0 now holds the ship the client shows as current.
		Assert.That((string)Character()["shipsets"][0]["shipId"], Is.EqualTo(UserManager.Instance.GetCurrentShipSet().shipId));

		// Into an empty slot: browse the ships from the ship label and buy the scout.
		credits -= 53000;
		// The expected credits hold only if EmptySlot finds the empty set bought in the second
		// test; its buying path gives 100000 CR first.
		SelectShipset(EmptySlot());
		// Buying into an empty set shows only the price: 10000 CR for the scout.
		StringAssert.Contains("-" + Money(10000) + " CR", BuyShip("empty-ship", "scout"));
		Assert.That((int)Character()["character"]["credits"], Is.EqualTo(credits - 10000));

		// Two real ships now: the scout sells at its price less the sell tax.
		OpenOutfitting();
		Type("outfitting SellShip");
		// The client's credits before the sale, for the float-based check below.
		int local = UserManager.Instance.userInfo.credits;
		StringAssert.Contains("+" + Money(7000) + " CR", Answer("OnActionButton"));
		// The sale is done once the current set's ship is the empty hull.
		RunUntil(() => BackendManager.GetShip(UserManager.Instance.GetCurrentShipSet().shipId).name == "empty-ship" && Overlay() == 0f, what: "the scout sold");
		Assert.That((int)Character()["character"]["credits"], Is.EqualTo(credits - 10000 + 7000));
		// The local copy adds the refund cut to an int, as a float product (a fraction of a credit may go).
		Assert.That(UserManager.Instance.userInfo.credits, Is.EqualTo(local + (int)(10000 * (1f - UserManager.Instance.userInfo.sellTax))));

		// Swaps the viper in set 0 back to the scout, so the fixture again ends with the scout
		// current; that purchase dialog is not checked.
		SelectShipset(0);
		BuyShip("viper", "scout");
		CloseOutfitting();
	}

	[Test, Order(4)]
	public void ModulesBuyAndSellAWeaponAndASubsystem()
	{
		// 10000 CR covers the 2000 CR laser and a radar if one has to be bought.
		Give(0, 10000);
		string laser = BackendManager.GetWeaponModules().First(m => m.name == "laser-cannon")._id;
		string radar = BackendManager.GetSubsystemModules().First(m => m.name == "radar")._id;
		OpenSlot("weapon-label-0");
		Type("item-laser-cannon OnButtonPressed");
		RunFrames(5);
		// Pressing the item only previews it: a Gun is already on the mounted ship before anything
		// is bought.
		Assert.That(HangarShipBuilder.loadedShip.GetComponentsInChildren<Gun>().Length, Is.GreaterThan(0), "the previewed weapon on the mount");
		Type("items-list BuySelected");
		// The laser costs 2000 CR.
		StringAssert.Contains("-" + Money(2000) + " CR", Answer("OnActionButton"));
		RunUntil(() => UserManager.Instance.GetCurrentShipSet().weapons[0] == laser && Overlay() == 0f, what: "the laser fitted");
		Assert.That((string)Character()["shipsets"][0]["weapons"][0], Is.EqualTo(laser));
		RunFrames(30);

		// A radar is bought only when slot 0 of the subsystems does not already hold one, because
		// the refusal below needs a radar there.
		if (UserManager.Instance.GetCurrentShipSet().subsystems[0] != radar)
		{
			// Steps back from the item list to the slots before another label can be opened.
			Type("outfitting OnBack");
			RunFrames(30);
			OpenSlot("subsystems-label");
			Type("item-radar OnButtonPressed");
			Type("items-list BuySelected");
			// Confirms the radar purchase; its price is not checked.
			Answer("OnActionButton");
			RunUntil(() => UserManager.Instance.GetCurrentShipSet().subsystems[0] == radar && Overlay() == 0f, what: "the radar fitted");
			RunFrames(30);
		}
		Type("outfitting OnBack");
		RunFrames(30);

		// The only radar stays; the weapon sells at its price less the sell tax.
		OpenSlot("subsystems-label");
		Type("outfitting SellModule");
		// The only radar cannot be sold.
		StringAssert.Contains(Term("cantSellOneRadar"), Answer("OnActionButton"));
		Type("outfitting OnBack");
		RunFrames(30);
		// The backend's credits before the weapon sale.
		int credits = (int)Character()["character"]["credits"];
		OpenSlot("weapon-label-0");
		Type("outfitting SellModule");
		// 2000 less the 30% tax gives a refund of 1400.
		StringAssert.Contains("+" + Money(1400) + " CR", Answer("OnActionButton"));
		RunUntil(() => UserManager.Instance.GetCurrentShipSet().weapons[0] != laser && Overlay() == 0f, what: "the laser sold");
		// The client adds (int)(2000 * (1 - sellTax)) to its own copy, while the backend must show
		// exactly +1400.
		Assert.That(UserManager.Instance.userInfo.credits, Is.EqualTo(credits + (int)(2000 * (1f - UserManager.Instance.userInfo.sellTax))));
		// Selling the weapon left the radar fitted on the backend.
		Assert.That((string)Character()["shipsets"][0]["subsystems"][0], Is.EqualTo(radar));
		Assert.That((int)Character()["character"]["credits"], Is.EqualTo(credits + 1400));
		CloseOutfitting();
	}

	[Test, Order(5)]
	public void TheViewerOrbitsTheShipAndDraggingTurnsTheCamera()
	{
		HangarCamera camera = Find<HangarCamera>("hangar-camera");
		OpenOutfitting();
		Type("outfitting Viewer");
		RunFrames(60);
		Quaternion before = camera.cameraContainer.transform.localRotation;
		// The drag goes straight to the control field with a 200 by 100 pixel delta; the 60 frames
		// that follow let the camera turn.
		Find<UICameraControlField>("camera-control").OnDrag(new PointerEventData { delta = new Vector2(200f, 100f) });
		RunFrames(60);
		// More than one degree of turn counts as a turn.
		Assert.That(Quaternion.Angle(before, camera.cameraContainer.transform.localRotation), Is.GreaterThan(1f));

		// Back (Escape) leaves the viewer: the orbit eases back to rest.
		Type("key Escape");
		RunFrames(120);
		// After 120 frames the orbit must be within one degree of the identity rotation.
		Assert.That(Quaternion.Angle(Quaternion.identity, camera.cameraContainer.transform.localRotation), Is.LessThan(1f));
		CloseOutfitting();
	}

	[Test, Order(6)]
	public void AStorePurchaseIsCreditedOnlyOncePaid()
	{
		Type("store ShowFromHangar");
		RunUntil(() => UIStore.Instance.isOpen && Alpha("cry") == 1f, what: "the CRY tab");
		// The backend's CRY before any purchase attempt.
		int cry = (int)Character()["character"]["crystallit"];

		// The store answers unpaid: the purchase fails and nothing is credited.
		Type("offer-540cry Purchase");
		// Dismisses the failure notice of the unpaid purchase.
		Answer("OnActionButton");
		Assert.That((int)Character()["character"]["crystallit"], Is.EqualTo(cry));

		// From here the purchasing module reports the 540cry product as paid.
		StandardPurchasingModule.MarkPaid("540cry");
		Type("offer-540cry Purchase");
		StringAssert.Contains(Term("purchase-thanks"), Answer("OnActionButton"));
		// Exactly +540 on the backend, and the same on the client, shows the purchase was credited
		// a single time.
		Assert.That((int)Character()["character"]["crystallit"], Is.EqualTo(cry + 540));
		Assert.That(UserManager.Instance.userInfo.crystallit, Is.EqualTo(cry + 540));
		Assert.That(Utilities.AdsIsEnabled(), Is.False, "ads are off after a purchase");
		Type("store Hide");
		RunFrames(30);
	}

	[Test, Order(7)]
	public void CRYBuysCRAndKitsAndShortCRYOpensTheCRYTab()
	{
		Give(-UserManager.Instance.userInfo.crystallit, 0);
		// The 100000 CR pack costs 250 CRY, so with none held it is refused before any request and
		// the store switches to the CRY tab.
		Type("store PurchaseCR 100000cr");
		StringAssert.StartsWith(Term("not-enough").ToUpper() + " CRY", Answer("OnActionButton"));
		RunUntil(() => UIStore.Instance.isOpen && Alpha("cry") == 1f, what: "the CRY tab");

		// 265 CRY: 250 for the CR pack leaves 15, which the wait below expects, and the shield kit
		// then takes those 15, leaving the zero checked later.
		Give(265, 0);
		JsonNode before = Character()["character"];
		Type("store PurchaseCR 100000cr");
		StringAssert.Contains("250 CRY", Answer("OnActionButton"));
		RunUntil(() => UserManager.Instance.userInfo.crystallit == 15 && Overlay() == 0f, what: "the CR pack");
		// A consumable is bought without a dialog, so nothing is answered here.
		Type("store PurchaseConsumable shieldkit");
		RunUntil(() => UserManager.Instance.userInfo.shieldkit == (int)before["shieldkit"] + 1 && Overlay() == 0f, what: "the shield kit");
		JsonNode after = Character()["character"];
		Assert.That((int)after["credits"], Is.EqualTo((int)before["credits"] + 100000));
		Assert.That((int)after["crystallit"], Is.EqualTo(0));
		Assert.That((int)after["shieldkit"], Is.EqualTo((int)before["shieldkit"] + 1));

		Type("store ShowConsumables");
		RunFrames(30);
		// The consumables page shows the kit count the backend now holds.
		StringAssert.Contains(after["shieldkit"].ToString(), Find<Text>("shieldkit-count").text);
		Type("store Hide");
		RunFrames(30);
	}

	[Test, Order(8)]
	public void TheLicenceBadgeShowsTheBoughtLicence()
	{
		// Adds 250 CRY for the one-day licence.
		Give(250, 0);
		Type("store License 1day");
		Answer("OnActionButton");
		RunUntil(() => UserManager.Instance.userInfo.premium && Overlay() == 0f, what: "the licence");
		JsonNode character = Character()["character"];
		Assert.That((bool)character["premium"], Is.True);
		UIPilotLicense badge = Find<UIPilotLicense>("pilot-license");
		Assert.That(badge.logoAdvanced.activeSelf, Is.True);
		// The badge's validity text must include the backend's expiry date as day.month.year.
		StringAssert.Contains(DateTime.Parse((string)character["premiumDate"]).ToString("dd.MM.yyyy"), badge.licenseValidityLabel.currentText.text);

		Type("pilot-license ActivateAdvancedLicense");
		// The advanced licence cannot be activated; the dialog's label comes in capitals.
		StringAssert.StartsWith(Term("alpha-not-available").ToUpper(), Answer("OnActionButton"));
	}

	[Test, Order(9)]
	public void ProfileWindowAndHeader()
	{
		// A partial refresh, then frames so the header labels show the refreshed values.
		Refresh(false);
		RunFrames(40);
		UICharacterPanel panel = Find<UICharacterPanel>("character-panel");
		Assert.That(panel.crLabel.currentText.text, Is.EqualTo(UserManager.Instance.userInfo.credits.ToString("N0", ru.NumberFormat)));
		Assert.That(panel.cryLabel.currentText.text, Is.EqualTo(UserManager.Instance.userInfo.crystallit.ToString("N0", ru.NumberFormat)));
		// The rank label names the rank BackendManager finds for the player's experience.
		Assert.That(panel.rankLabel.text, Is.EqualTo(BackendManager.GetRank(UserManager.Instance.userInfo.exp).name));

		Type("character ShowCharacterFormHangar");
		RunFrames(30);
		Type("character ShowStatistics");
		RunFrames(30);
		Assert.That(Find<UICharacter>("character").isOpen, Is.True);
		Assert.That(Alpha("statistics"), Is.EqualTo(1f));
		// Only the statistics page is visible: its group is fully shown and the main page fully
		// hidden.
		Assert.That(Alpha("main"), Is.EqualTo(0f));
		Type("character Hide");
		RunFrames(30);

		Type("character-panel BuyCRAndCRY");
		// The header's purchase button is answered with the unavailable notice.
		StringAssert.StartsWith(Term("alpha-not-available").ToUpper(), Answer("OnActionButton"));
	}

	[Test, Order(10)]
	public void LeaderboardsListThePilotsWithBattles()
	{
		// A win with 4 kills and 1 death, so the player has a battle to be ranked by; the full
		// refresh fetches the tops.
		PushBattle(true, 4, 1);
		Refresh(true);
		Type("pilots-community ShowPilotsCommunityFromHangar");
		RunFrames(30);
		string name = UserManager.Instance.userInfo.name;
		// Rows joins the shown names with commas, so Contain is a substring match on the player's
		// name.
		Assert.That(Rows("pilots"), Does.Contain(name));
		Type("pilots-community ShowWeeklyTop");
		RunFrames(30);
		Assert.That(Alpha("weekly-top"), Is.EqualTo(1f));
		Assert.That(Rows("weekly-top"), Does.Contain(name));
		Type("pilots-community Hide");
		RunFrames(30);
		// Each refresh's lists leave no row copy of their own behind in the scene.
		Assert.That(UnityEngine.Object.FindObjectsOfType<UIBattleStatisticTopEntity>().Count(r => r.transform.parent == null), Is.Zero);
	}

	[Test, Order(11)]
	public void TheTransactionsLogListsTheCharactersTransactions()
	{
		// With this key gone the refreshed log counts as unread, as checked below.
		PlayerPrefs.DeleteKey("transactions-log");
		Refresh(true);
		RunFrames(2);
		// The log's first child holds one row per backend transaction, and there must be at least
		// one.
		Transform rows = GameObject.Find("transactions-log").transform.GetChild(0);
		Assert.That(rows.childCount, Is.EqualTo(Character()["transactions"].AsArray().Count).And.GreaterThan(0));
		Assert.That(UITransactionsLog.unreaded, Is.True);
		Type("transactions-log Show");
		RunFrames(20);
		// Opening the log marks it read.
		Assert.That(UITransactionsLog.unreaded, Is.False);
		Type("transactions-log Show 0");
	}

	[Test, Order(12)]
	public void SettingsAreReadFromAndAppliedToThePreferences()
	{
		// A volume saved earlier opens as saved, and opening does not reset it.
		PlayerPrefs.SetFloat("sfx", 0.3f);
		Type("settings ShowSettingsFromHangar");
		RunFrames(30);
		UISettings settings = Find<UISettings>("settings");
		Assert.That(settings.sfxSlider.value, Is.EqualTo(0.3f));
		// Opening the settings left the saved value untouched.
		Assert.That(PlayerPrefs.GetFloat("sfx"), Is.EqualTo(0.3f));

		// The handlers are called with values typed on the console, as the sliders and toggles
		// would pass them.
		Type("settings ApplySFXLevel 0.6");
		Type("settings ApplyAutoHorizon False");
		Type("settings ShowAudio");
		RunFrames(30);
		Assert.That(Alpha("audio"), Is.EqualTo(1f));
		Type("settings Hide");
		RunFrames(30);
		Assert.That(PlayerPrefs.GetFloat("sfx"), Is.EqualTo(0.6f));
		// Auto horizon turned off is saved as 0.
		Assert.That(PlayerPrefs.GetInt("auto-horizon"), Is.EqualTo(0));
		Assert.That(OneSignal.tags.ContainsKey("events"), Is.True, "the push tags sent on Hide");
		Type("settings ShowSettingsFromHangar");
		RunFrames(30);
		// Reopening shows the values saved before.
		Assert.That(settings.sfxSlider.value, Is.EqualTo(0.6f));
		Assert.That(settings.autoHorizon.isOn, Is.False);
		// Auto horizon is turned back on before the settings close.
		Type("settings ApplyAutoHorizon True");
		Type("settings Hide");
		RunFrames(30);
	}

	[Test, Order(13)]
	public void ABattlePushOpensThatBattlesResult()
	{
		// A win with 5 kills and 2 deaths.
		string battleId = PushBattle(true, 5, 2);
		Type("push Received battleId " + battleId);
		RunUntil(() => UIDetailedBattleResult.Instance.isOpen && Overlay() == 0f, what: "the battle result");
		UIDetailedBattleResult result = UIDetailedBattleResult.Instance;
		Assert.That(result.shipsDestroyedLabel.text, Is.EqualTo("5"));
		Assert.That(result.shipsLostLabel.text, Is.EqualTo("2"));
		// Efficiency is kills over kills plus deaths: 5 / 7 * 100 = 71.428..., rounded to one
		// place, 71.4, then "%".
		Assert.That(result.efficiencyLabel.text, Is.EqualTo(Math.Round(5f / 7f * 100f, 1) + "%"));
		Type("battle-result Show 0");
	}

	[Test, Order(14)]
	public void TheAdBonusIsGrantedOnceAndAFailedAdClosesTheOverlay()
	{
		// A loss with 1 kill and 3 deaths; PushBattle always awards 1000 credits.
		string battleId = PushBattle(false, 1, 3);
		Refresh(true);
		UIDetailedBattleResult.Instance.Open(UserManager.Instance.userInfo.GetBattle(battleId));
		RunFrames(20);
		int credits = (int)Character()["character"]["credits"];
		// A tapped push is kept for the hangar's next refresh, here the bonus's: the weekly tournament's opens the weekly top.
		Type("push Opened weeklyTournament 1");
		Type("battle-result GetBonus");
		// The bonus is done once its button stops being interactable and the overlay is gone.
		RunUntil(() => UIDetailedBattleResult.Instance.standardBonusButton.interactable == false && Overlay() == 0f, 600, "the bonus");
		JsonNode battle = Character()["battles"].AsArray().First(b => (string)b["_id"] == battleId);
		Assert.That((bool)battle["bonus"], Is.True);
		// The bonus adds 30% of the battle's credits: (int)(1000 * 0.3) = 300.
		Assert.That((int)Character()["character"]["credits"], Is.EqualTo(credits + (int)((int)battle["credits"] * 0.3)));
		// The tapped push, kept until this refresh, opens the pilots community on the weekly top.
		RunUntil(() => Find<UIPilotsCommunity>("pilots-community").isOpen && Alpha("weekly-top") == 1f, what: "the weekly top");
		Type("pilots-community Hide");

		// An ad that cannot show (another one still playing) calls back with a failure: the error notice closes the
		// overlay.
		battleId = PushBattle(false, 0, 1);
		Refresh(true);
		UIDetailedBattleResult.Instance.Open(UserManager.Instance.userInfo.GetBattle(battleId));
		RunFrames(20);
		UnityEngine.Advertisements.Advertisement.Show("video", new UnityEngine.Advertisements.ShowOptions());
		Type("battle-result GetBonus");
		StringAssert.Contains(Term("ads-error"), Answer("OnActionButton"));
		// Whatever fails, the overlay must not stay up.
		RunUntil(() => Overlay() == 0f, 300, "the overlay closed");
		// The bonus is asked for all the same.
		RunUntil(() => (bool)Character()["battles"][0]["bonus"] && Overlay() == 0f, 300, "the second bonus");
		RunFrames(70);
		Type("battle-result Show 0");
	}

	[Test, Order(15)]
	public void AnInterstitialPlaysOnAMenuLoadWhenDue()
	{
		// The sixth test left ads off after the store purchase; this key is removed before the
		// menu loads.
		PlayerPrefs.DeleteKey("ads-disabled");
		// Each hangar load adds one, so the two reloads below take 10 to 12.
		PlayerPrefs.SetInt(AdsController.MENU_LAUNCH_COUNT, 10);
		// Reports counts the exact report text as the analytics module records it.
		int shown = Reports("event Advertisement Succes!");
		// Two menu loads in this session make an ad due.
		for (int i = 0; i < 2; i++)
		{
			ReloadHangar();
		}
		RunUntil(() => Reports("event Advertisement Succes!") > shown, 120, "the interstitial");
		Assert.That(PlayerPrefs.GetInt(AdsController.MENU_LAUNCH_COUNT), Is.EqualTo(12));
	}

	[Test, Order(16)]
	public void AnErrorReportReachesSupportWithTheLog()
	{
		// Mails on the backend before this report.
		int mails = StandIns.State()["supportMails"].AsArray().Count;
		Type("report-error-button Click");
		RunFrames(20);
		UIReportAnErrorForm form = Find<UIReportAnErrorForm>("report-error");
		// The form's fields are filled directly, not typed.
		form.emailText.text = "pilot@example.org";
		form.messageText.text = "the hangar test's report";
		Type("report-error Send");
		// The form is sent once its result text shows the "sended" term.
		RunUntil(() => form.resultText.text == Term("sended"), what: "the report sent");
		JsonArray sent = StandIns.State()["supportMails"].AsArray();
		Assert.That(sent.Count, Is.EqualTo(mails + 1));
		Assert.That((string)sent[mails]["email"], Is.EqualTo("pilot@example.org"));
		StringAssert.Contains("the hangar test's report", (string)sent[mails]["text"]);
		// The mail carries the log and a screenshot with at least one byte.
		Assert.That((string)sent[mails]["log"], Is.Not.Empty);
		Assert.That((int)sent[mails]["screenshotBytes"], Is.GreaterThan(0));
		// The form is hidden directly, not through a button.
		form.gameObject.SetActive(false);
	}

	[Test, Order(17)]
	public void SocialLinksRateUsAndTheBanner()
	{
		Type("social-banner Facebook");
		Type("settings Instagram");
		// Logged matches on the start of a message, so any page under those sites counts.
		Assert.That(Logged("Application.OpenURL: https://www.facebook.com/"), Is.True);
		Assert.That(Logged("Application.OpenURL: https://www.instagram.com/"), Is.True);

		// Only the top star opens the store's rating page, and it is remembered.
		PlayerPrefs.DeleteKey("RATE_US_USED_MARKER");
		// Clears the log so the social links' earlier OpenURL messages cannot answer the next
		// check.
		lock (log) log.Clear();
		Type("rate-us OnStarClicked 2");
		Assert.That(Logged("Application.OpenURL"), Is.False);
		Type("rate-us OnStarClicked 4");
		Assert.That(Logged("Application.OpenURL: https://play.google.com/store/apps/details"), Is.True);
		// The marker stores the index of the star that opened the page, 4.
		Assert.That(PlayerPrefs.GetInt("RATE_US_USED_MARKER"), Is.EqualTo(4));

		// The banner shows once the visits reach its next count.
		PlayerPrefs.SetInt("hangarShowsCount", 2);
		PlayerPrefs.SetInt("socialBannerShows", 0);
		Type("social-banner Open");
		RunFrames(20);
		Assert.That(Find<UISocialBanner>("social-banner").isOpen, Is.True);
		Assert.That(PlayerPrefs.GetInt("socialBannerShows"), Is.EqualTo(1));
		Type("social-banner Show 0");
	}

	// ------------------------------------------------------------------------------------------------ rules

	[Test, Order(20)]
	public void StoreCostsInCRYAreCheckedBeforeTheRequest()
	{
		// Method, product id and price in CRY for each check.
		var costs = new[] { ("PurchaseCR", "250000cr", 550), ("License", "7days", 1250), ("PurchaseCR", "8000000cr", 11000) };
		foreach (var (method, id, cost) in costs)
		{
			// Sets CRY to one below the price whatever is held now; for example, with 0 held and a
			// price of 550 it gives 549.
			Give(cost - 1 - UserManager.Instance.userInfo.crystallit, 0);
			Type("store " + method + " " + id);
			// Closed with the close button, so nothing is bought.
			StringAssert.StartsWith(Term("not-enough").ToUpper() + " CRY", Answer("OnCloseButton"), id);
			// One more makes exactly the price: the confirmation shows it, and the close button
			// declines it again.
			Give(1, 0);
			Type("store " + method + " " + id);
			StringAssert.Contains(cost + " CRY", Answer("OnCloseButton"), id);
		}
		// The loop leaves 11000 CRY, more than the 10 CRY a repair kit needs, so its purchase
		// starts at once and the overlay appears within five frames.
		Type("store PurchaseConsumable repairkit");
		RunFrames(5);
		Assert.That(Overlay(), Is.GreaterThan(0f), "10 CRY are enough for a repair kit");
		RunUntil(() => Overlay() == 0f, what: "the kit");
	}

	[Test, Order(21)]
	public void ReplacingAFittedModuleNetsItsRefundAfterTaxAgainstThePrice()
	{
		// The scout's radar for another radar: swapping the only radar is allowed, the old one refunds 70%.
		Give(0, 10000);
		OpenSlot("subsystems-label");
		Type("item-radar OnButtonPressed");
		Type("items-list BuySelected");
		string dialog = Answer("OnCloseButton");
		StringAssert.Contains("+" + Money(1050) + " CR", dialog);
		StringAssert.Contains("-" + Money(1500) + " CR", dialog);
		StringAssert.Contains("-450 CR", dialog);

		// The only sight cannot be replaced by something else.
		string sight = BackendManager.GetSubsystemModules().First(m => m.name == "sight")._id;
		// A sight is fitted in subsystem slot 1 only when none is fitted yet.
		if (Array.IndexOf(UserManager.Instance.GetCurrentShipSet().subsystems, sight) < 0)
		{
			Type("outfitting OnBack");
			RunFrames(30);
			OpenSlot("subsystems-label", 1);
			Type("item-sight OnButtonPressed");
			Type("items-list BuySelected");
			Answer("OnActionButton");
			RunUntil(() => UserManager.Instance.GetCurrentShipSet().subsystems[1] == sight && Overlay() == 0f, what: "the sight fitted");
			RunFrames(30);
		}
		Type("outfitting OnBack");
		RunFrames(30);
		// Opens the subsystem button where the sight sits; an index of -1 would make GetChild
		// throw.
		OpenSlot("subsystems-label", Array.IndexOf(UserManager.Instance.GetCurrentShipSet().subsystems, sight));
		Type("item-afterburner OnButtonPressed");
		Type("items-list BuySelected");
		// Swapping the only sight for an afterburner is refused.
		StringAssert.Contains(Term("cantSellOneSight"), Answer("OnActionButton"));
		CloseOutfitting();
	}

	[Test, Order(22)]
	public void SearchingIsRefusedWithAnEmptySlotSelected()
	{
		OpenOutfitting();
		// The current set now has no ship.
		SelectShipset(EmptySlot());
		Type("game-search Search");
		StringAssert.StartsWith(Term("ship is not selected").ToUpper(), Answer("OnActionButton"));
		// The refusal keeps the search window closed.
		Assert.That(Find<UIGameSearchWindow>("game-search").isOpen, Is.False);
		SelectShipset(0);
		CloseOutfitting();
	}

	[Test, Order(23)]
	public void CachedRequestsUseTheStoredCopyWhileTheEtagMatches()
	{
		// The PlayerPrefs key under which the character's response is stored.
		string key = BackendManager.instance.Host + "/character";
		HttpCharacter first = Fetch();
		Assert.That(first.etag, Is.Not.Empty);
		// The stored copy carries the same etag as the answer.
		Assert.That(LitJson.JsonMapper.ToObject<HttpCharacter>(PlayerPrefs.GetString(key)).etag, Is.EqualTo(first.etag));

		// A 304 answers with the stored copy: a mark put in it comes back.
		PlayerPrefs.SetString(key, PlayerPrefs.GetString(key).Replace("\"name\":\"" + first.name + "\"", "\"name\":\"from-the-cache\""));
		Assert.That(Fetch().name, Is.EqualTo("from-the-cache"));

		// A changed character has a new etag: the fresh answer replaces the copy.
		Give(0, 1);
		HttpCharacter fresh = Fetch();
		Assert.That(fresh.name, Is.EqualTo(first.name));
		Assert.That(fresh.etag, Is.Not.EqualTo(first.etag));
		// The fresh answer carries the extra credit, so it did not come from the stored copy.
		Assert.That((int)fresh.credits, Is.EqualTo((int)first.credits + 1));
	}

	[Test, Order(24)]
	public void TheLicenceBadgeShowsExpiryOnlyForAnAdvancedLicence()
	{
		UIPilotLicense badge = Find<UIPilotLicense>("pilot-license");
		// A basic licence with no date is shown as unlimited, with the basic logo and the activate
		// button.
		var basic = new HttpCharacter { premium = false, premiumDate = null };
		badge.OnCharacterInfoChange(basic);
		Assert.That(badge.licenseValidityLabel.currentText.text, Is.EqualTo(Term("unlimited-license").ToLower()));
		Assert.That(badge.logoBasic.activeSelf && !badge.logoAdvanced.activeSelf && badge.activateButton.activeSelf, Is.True);

		var advanced = new HttpCharacter { premium = true, premiumDate = "2031-05-04T10:20:30" };
		badge.OnCharacterInfoChange(advanced);
		// An advanced licence shows its ISO date-time as day.month.year followed by the time.
		Assert.That(badge.licenseValidityLabel.currentText.text, Is.EqualTo("04.05.2031 10:20:30"));
		Assert.That(badge.logoAdvanced.activeSelf && badge.extendButton.activeSelf && !badge.activateButton.activeSelf, Is.True);
		// Brings the badge back to the real character's data.
		Refresh(false);
	}

	[Test, Order(25)]
	public void EverySettingIsReadFromTheKeyItsApplyHandlerWrites()
	{
		UISettings settings = Find<UISettings>("settings");
		// The handlers are called directly; a toggle is set before its Apply method, which takes
		// no value.
		settings.ApplyControlSensivity(0.2f);
		settings.ApplyHudLightIntensitylSensivity(0.4f);
		settings.ApplyMarkersLightIntensitySliderSensivity(0.7f);
		settings.ApplyMasterLevel(0.5f);
		settings.ApplyMusicLevel(0.25f);
		settings.ApplySystemLevel(0.35f);
		settings.ApplySFXLevel(0.45f);
		settings.invertVertical.isOn = true;
		settings.ApplyVerticalInversion();
		settings.autoShooting.isOn = false;
		settings.ApplyAutoShooting();
		settings.verticalSync.isOn = true;
		settings.ApplyVsync();

		// Reopening reads every value back from the preferences the handlers wrote.
		Type("settings ShowSettingsFromHangar");
		RunFrames(30);
		Assert.That(settings.controlSensivitySlider.value, Is.EqualTo(0.2f));
		Assert.That(settings.hudLightIntensitySlider.value, Is.EqualTo(0.4f));
		Assert.That(settings.markersLightIntensitySlider.value, Is.EqualTo(0.7f));
		Assert.That(settings.masterSlider.value, Is.EqualTo(0.5f));
		Assert.That(settings.musicSlider.value, Is.EqualTo(0.25f));
		Assert.That(settings.systemSlider.value, Is.EqualTo(0.35f));
		Assert.That(settings.sfxSlider.value, Is.EqualTo(0.45f));
		Assert.That(settings.invertVertical.isOn && !settings.autoShooting.isOn && settings.verticalSync.isOn, Is.True);
		Type("settings Hide");
		RunFrames(30);
		// These three toggles' keys are removed once checked; the levels stay.
		PlayerPrefs.DeleteKey("invert-vertical");
		PlayerPrefs.DeleteKey("auto-shooting");
		PlayerPrefs.DeleteKey("verticalSync");
	}

	[Test, Order(26)]
	public void AStoredTransactionWithAnUnreadableDateIsSkippedAndTheRestListed()
	{
		// The stored copy, which a 304 answers with, gets one entry whose date cannot be read.
		string key = BackendManager.instance.Host + "/transaction";
		// A full refresh first, so a stored copy exists and the count is known.
		Refresh(true);
		int count = Character()["transactions"].AsArray().Count;
		// Only the first date value is replaced, leaving one unreadable entry.
		PlayerPrefs.SetString(key, new Regex("\"date\":\"[^\"]*\"").Replace(PlayerPrefs.GetString(key), "\"date\":\"no date\"", 1));
		PlayerPrefs.DeleteKey("transactions-log");
		// Answered with the altered copy, as the comment above describes.
		Refresh(true);
		RunFrames(2);
		// The altered copy is removed so later refreshes do not reuse it.
		PlayerPrefs.DeleteKey(key);
		// Every transaction but the unreadable one gets a row.
		Assert.That(GameObject.Find("transactions-log").transform.GetChild(0).childCount, Is.EqualTo(count - 1));
		Assert.That(UITransactionsLog.unreaded, Is.True);
	}

	[Test, Order(27)]
	public void ARefusedPurchaseRetriedThenCancelledClosesTheOverlay()
	{
		foreach (string line in new[] { "store PurchaseCR 100000cr", "store License 1day" })
		{
			// The hangar's copy holds the CRY, the backend none: the backend refuses.
			Give(250 - (int)Character()["character"]["crystallit"], 0);
			// Then takes the 250 from the backend alone, with no refresh, so the client still
			// shows 250.
			StandIns.Give(Token(), -250, 0);
			Type(line);
			// Confirms the purchase the client allows.
			Answer("OnActionButton");
			// The backend refuses; the error dialog's action button retries, which is refused
			// again.
			StringAssert.StartsWith(Term("error").ToUpper(), Answer("OnActionButton"));
			// The second error is cancelled with the close button.
			Answer("OnCloseButton");
			RunUntil(() => Overlay() == 0f, 120, "the overlay closed after " + line);
		}
		// The client takes over the backend's zero CRY.
		Refresh(false);
	}

	[Test, Order(28)]
	public void AModulePreviewedThenViewedLeavesTheFittedOneToSell()
	{
		// The laser fitted, the rail cannon previewed in its slot, the viewer opened and left: selling sells the laser.
		Give(0, 10000);
		string laser = BackendManager.GetWeaponModules().First(m => m.name == "laser-cannon")._id;
		OpenSlot("weapon-label-0");
		Type("item-laser-cannon OnButtonPressed");
		Type("items-list BuySelected");
		Answer("OnActionButton");
		RunUntil(() => UserManager.Instance.GetCurrentShipSet().weapons[0] == laser && Overlay() == 0f, what: "the laser fitted");
		OpenSlot("weapon-label-0");
		// The rail cannon is only previewed in the slot the laser fills; it is never bought.
		Type("item-rail-cannon OnButtonPressed");
		Type("outfitting Viewer");
		RunFrames(30);
		Type("outfitting OnBack");
		RunFrames(40);
		Type("outfitting SellModule");
		Answer("OnActionButton");
		// The backend's first weapon is no longer the laser, so the fitted laser was what got
		// sold.
		RunUntil(() => (string)Character()["shipsets"][0]["weapons"][0] != laser && Overlay() == 0f, 300, "the laser sold");
		CloseOutfitting();
	}

	[Test, Order(29)]
	public void ConfiguringWhileAnEmptySetIsPreviewedShowsTheSlots()
	{
		OpenOutfitting();
		int empty = EmptySlot();
		RunFrames(30);
		Type("outfitting ShowShipsets");
		RunUntil(() => GameObject.Find("item-shipset-" + empty) != null, what: "the ship set list");
		// The empty set is only pressed in the list, not bought, so it is previewed without being
		// made current.
		Type("item-shipset-" + empty + " OnButtonPressed");
		Type("outfitting ConfigureShipset");
		RunFrames(30);
		// The slot configuration opens for that set.
		Assert.That(Alpha("screen-modules"), Is.EqualTo(1f));
		CloseOutfitting();
	}

	// ------------------------------------------------------------------------------------------------ helpers

	static void RunFrames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			EngineLoop.RunFrame();
		}
	}

	// A console line, applied at the start of the next frame.
	static void Type(string line)
	{
		ConsoleDevice.Enqueue(line);
		// When Type returns the line has run; effects that take frames still need RunFrames or a
		// RunUntil condition.
		EngineLoop.RunFrame();
	}

	static T Find<T>(string name) where T : Component
	{
		// GameObject.Find gives null when no object has that name, so a missing object fails here
		// with a NullReferenceException, not an assertion.
		return GameObject.Find(name).GetComponent<T>();
	}

	static float Alpha(string name)
	{
		// Screens are compared with exactly 1 or 0, meaning fully shown or fully hidden.
		return GameObject.Find(name).GetComponent<CanvasGroup>().alpha;
	}

	static float Overlay()
	{
		GameObject overlay = GameObject.Find("UIGlobalOverlayProcessing");
		// No overlay object counts as 0, so every wait on Overlay() == 0 passes both when the
		// overlay is gone and when it is fully faded.
		return overlay == null ? 0f : overlay.GetComponent<CanvasGroup>().alpha;
	}

	static string Money(int value)
	{
		return value.ToString("N0", ru.NumberFormat);
	}

	static string Term(string term)
	{
		// The text in the current language; dialog labels come in capitals, so callers compare
		// with ToUpper where needed.
		return LocalizationManager.GetTermTranslation(term);
	}

	/// <summary>Waits for the global dialog to be fully shown, presses one of its buttons and gives "label | content".</summary>
	static string Answer(string button)
	{
		// Waits for isOpen and full alpha so the text read is the one finally shown.
		UIGlobalDialogWindow dialog = Find<UIGlobalDialogWindow>("UIGlobalDialogWindow");
		RunUntil(() => dialog.isOpen && dialog.GetComponent<CanvasGroup>().alpha == 1f, what: "a dialog");
		// Read before the press, because pressing may swap in a new dialog, as a refusal follows a
		// confirmation.
		string shown = dialog.labelText.text + " | " + dialog.contentText.text;
		Type("UIGlobalDialogWindow " + button);
		RunFrames(14);
		return shown;
	}

	static string Token()
	{
		// The signed-in player's access token; Character and Give find the player by it.
		return BackendManager.auth.accessToken;
	}

	static JsonNode Character()
	{
		// First throws if no backend character has this token.
		return StandIns.State()["characters"].AsArray().First(c => (string)c["accessToken"] == Token());
	}

	/// <summary>Gives (or takes) money on the backend, then refreshes the hangar's copy.</summary>
	static void Give(int cry, int cr)
	{
		StandIns.Give(Token(), cry, cr);
		Refresh(false);
	}

	static void Refresh(bool full)
	{
		bool done = false;
		// The callback sets done; the wait also needs the overlay gone, so the refresh has fully
		// settled.
		Hangar.UpdateHangarInfo(() => done = true, 0f, full);
		RunUntil(() => done && Overlay() == 0f, what: "the hangar refresh");
	}

	static HttpCharacter Fetch()
	{
		HttpCharacter answer = null;
		// Any error fails the test at once; success stores the character the loop waits for.
		BackendManager.FetchCharacter(ex => Assert.Fail(ex.Message), c => answer = c);
		RunUntil(() => answer != null, what: "the character");
		return answer;
	}

	/// <summary>Posts a battle result for the player as the battle host does; gives the new battle's id.</summary>
	static string PushBattle(bool win, int kills, int deaths)
	{
		// One battle for this player; credits and exp are always 1000 and 100, which the bonus
		// check builds on.
		string battles = new JsonArray(new JsonObject { ["win"] = win, ["credits"] = 1000, ["exp"] = 100, ["deaths"] = deaths, ["kills"] = kills,
			["characterId"] = UserManager.Instance.userInfo.userId }).ToJsonString();
		var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "battles", battles } });
		// Result blocks until the backend answers; EnsureSuccessStatusCode throws on a status
		// outside 2xx.
		http.PostAsync(StandIns.backend + "/battle", form).Result.EnsureSuccessStatusCode();
		// The backend keeps the newest battle first.
		return (string)Character()["battles"][0]["_id"];
	}

	static string Rows(string container)
	{
		Transform rows = GameObject.Find(container).GetComponent<UIPilotsBattleStatystics>().container;
		// Names of every row under the container, joined with commas.
		return string.Join(",", rows.GetComponentsInChildren<UIBattleStatisticTopEntity>().Select(r => r.nameText.text));
	}

	static int Reports(string report)
	{
		// Locks the reports list itself while counting.
		lock (AppMetrica.reports)
		{
			return AppMetrica.reports.Count(r => r == report);
		}
	}

	/// <summary>
	/// An instance method, because the log belongs to the fixture instance.
	/// </summary>
	bool Logged(string start)
	{
		lock (log)
		{
			return log.Any(l => l.StartsWith(start, StringComparison.Ordinal));
		}
	}

	/// <summary>Picks a ship set in the outfitting list and makes it current.</summary>
	static void SelectShipset(int index)
	{
		RunFrames(30);
		Type("outfitting ShowShipsets");
		RunUntil(() => GameObject.Find("item-shipset-" + index) != null, what: "the ship set list");
		Type("item-shipset-" + index + " OnButtonPressed");
		// For a set already owned, BuySelected makes it current, which the wait below checks.
		Type("items-list BuySelected");
		// The id is read before the wait, while the list still holds the index asked for.
		string id = UserManager.Instance.userInfo.shipSets[index]._id;
		RunUntil(() => UserManager.Instance.userInfo.currentShipSetId == id && Overlay() == 0f, what: "ship set " + index);
		RunFrames(30);
	}

	/// <summary>The index of a ship set with no ship, bought (with the money given for it) when there is none.</summary>
	static int EmptySlot()
	{
		// The first set whose ship is the empty hull, or -1.
		int index = Array.FindIndex(UserManager.Instance.userInfo.shipSets, s => BackendManager.GetShip(s.shipId).name == "empty-ship");
		if (index >= 0)
		{
			return index;
		}
		// Enough for a slot at either price: 100000 CR or 500 CRY.
		Give(500, 100000);
		Type("outfitting BuyNewShipset");
		Answer("OnActionButton");
		RunUntil(() => UserManager.Instance.userInfo.shipSets.Any(s => BackendManager.GetShip(s.shipId).name == "empty-ship") && Overlay() == 0f, what: "a new slot");
		// Called again now that an empty set exists, so it returns its index.
		return EmptySlot();
	}

	/// <summary>Presses the current ship set's hull label, previews a ship from the list and buys it; gives the dialog.</summary>
	static string BuyShip(string hull, string ship)
	{
		OpenOutfitting();
		Type("outfitting ConfigureShipset");
		RunFrames(20);
		Type(hull + " OnButtonPressed");
		RunFrames(30);
		Type("item-" + ship + " OnButtonPressed");
		RunFrames(5);
		// The previewed model's name must contain the ship's name before buying.
		Assert.That(HangarShipBuilder.loadedShip.name, Does.Contain(ship));
		Type("items-list BuySelected");
		string dialog = Answer("OnActionButton");
		// The catalogue id of that ship; the buy is done once the current set holds it.
		string id = BackendManager.GetAllShips().First(s => s.name == ship)._id;
		RunUntil(() => UserManager.Instance.GetCurrentShipSet().shipId == id && Overlay() == 0f, what: ship + " bought");
		RunFrames(30);
		return dialog;
	}

	/// <summary>Opens the outfitting's slot configuration and presses a module button of a label over the ship.</summary>
	static void OpenSlot(string label, int button = 0)
	{
		OpenOutfitting();
		Type("outfitting ConfigureShipset");
		RunFrames(20);
		// Presses the button directly, not through the console; GetChild throws when the index is
		// out of range.
		Find<UIScreenModuleLabel>(label).container.GetChild(button).GetComponent<UIBaseButton>().OnButtonPressed();
		RunFrames(30);
	}

	/// <summary>Opens the outfitting (when closed) on its ship set list.</summary>
	static void OpenOutfitting()
	{
		// Lets earlier windows finish before isOpen is read.
		RunFrames(40);
		if (!Find<UIOutfitting>("outfitting").isOpen)
		{
			Type("outfitting Open");
			RunFrames(40);
		}
		// Steps back until the ship set list, depth 0, is shown.
		while (Depth() > 0)
		{
			Type("outfitting OnBack");
			RunFrames(40);
		}
	}

	// The outfitting's navigation depth (0 ship sets, 1 slots, 2 a list, 3 the viewer).
	static int Depth()
	{
		// Reads a private field by reflection: a renamed field makes this throw a
		// NullReferenceException, and one that is not an int an InvalidCastException.
		return (int)typeof(UIOutfitting).GetField("m_iternalWindows", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.GetValue(Find<UIOutfitting>("outfitting"));
	}

	/// <summary>Steps back out of the outfitting, whatever its depth.</summary>
	static void CloseOutfitting()
	{
		// The last step's window fades end first.
		RunFrames(40);
		UIOutfitting outfitting = Find<UIOutfitting>("outfitting");
		// At most six back presses; the outfitting must be closed by then.
		for (int i = 0; i < 6 && outfitting.isOpen; i++)
		{
			Type("outfitting OnBack");
			RunFrames(40);
		}
		Assert.That(outfitting.isOpen, Is.False);
		// Every test ends with set 0 current.
		Assert.That(UserManager.Instance.GetCurrentShipSet()._id, Is.EqualTo(UserManager.Instance.userInfo.shipSets[0]._id));
	}

	static void ReloadHangar()
	{
		bool processed = false;
		Action onProcessed = () => processed = true;
		// Subscribed before the load, so the completion of this load is not missed.
		Hangar.onDataProcessComplete += onProcessed;
		SceneManager.LoadScene("hangar");
		RunUntil(() => processed && Overlay() == 0f, 900, "the hangar reloaded");
		Hangar.onDataProcessComplete -= onProcessed;
	}
}
