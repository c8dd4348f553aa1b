/*
 * Registers the hangar's prefabs and store-offer assets, then builds the whole hangar scene in
 * code whenever its "hangar" callback runs, setting every component's references by hand.
 * RegisterPrefabs has to run before Build, because the module-button, item-button and
 * transaction-row templates it keeps in static fields are what Build hands to the labels, the item
 * list and the transactions log. Every object comes from Part, a new GameObject carrying one
 * component, or from Hidden, which also adds a CanvasGroup at alpha 0. HangarConsoleScreen sits on
 * the UI root and, each LateUpdate, turns the current user and the visible parts of that tree into
 * text lines, logging only the lines that changed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;

/// <summary>
/// The hangar: its scene (the hangar screens, the ship mount and the hangar camera) and the prefabs and assets the
/// hangar loads (outfitting buttons, transaction rows, leaderboard rows, store offers). Objects carry the components
/// the hangar's code reads and nothing more; names are the console's handles (`outfitting Open`, `store ShowCR`...).
/// </summary>
public static partial class Startup
{
	/// <summary>
	/// Prefabs and offers are registered at once, while Build is only passed as a callback under
	/// "hangar", so the scene objects are made later, whenever that callback runs.
	/// </summary>
	static partial void RegisterHangar()
	{
		HangarScene.RegisterPrefabs();
		SceneManager.RegisterScene("hangar", HangarScene.Build);
	}
}

/// <summary>
/// Builds the hangar scene and registers its prefabs and assets.
/// </summary>
public static class HangarScene
{
	// The leaderboard rows' path, the serialized UIPilotsBattleStatystics.templatePath.
	public const string TOP_ROW_PATH = "ui/battlestatistic-top-entity";

	/// <summary>
	/// Templates taken from the prefabs in RegisterPrefabs and handed out by Build; they stay null
	/// until RegisterPrefabs has run, so calling Build first leaves the labels, item list and log
	/// without templates.
	/// </summary>
	static UIBaseButton s_moduleButton;
	static UIItemButton s_itemButton;
	static UITransactionsLogButton s_transactionRow;

	public static void RegisterPrefabs()
	{
		GameObject prefab = GameObject.CreatePrefab("module-button");
		s_moduleButton = prefab.AddComponent<UIBaseButton>();
		Resources.Register("ui/outfitting-module-button", prefab);

		prefab = GameObject.CreatePrefab("item-button");
		s_itemButton = prefab.AddComponent<UIItemButton>();
		Resources.Register("ui/item-button", prefab);

		prefab = GameObject.CreatePrefab("transaction-row");
		s_transactionRow = prefab.AddComponent<UITransactionsLogButton>();
		// The row's three labels are child objects named operation, value and product;
		// HangarConsoleScreen.Transactions reads these Texts back to print each row.
		s_transactionRow.operationLabel = Part<Text>(prefab.transform, "operation");
		s_transactionRow.valueLabel = Part<Text>(prefab.transform, "value");
		s_transactionRow.productLabel = Part<Text>(prefab.transform, "product");
		Resources.Register("ui/transaction-row", prefab);

		prefab = GameObject.CreatePrefab("battlestatistic-top-entity");
		// Its six Texts are the ones Visible in HangarConsoleScreen reads to print a leaderboard
		// row.
		UIBattleStatisticTopEntity row = prefab.AddComponent<UIBattleStatisticTopEntity>();
		row.numberText = Part<Text>(prefab.transform, "number");
		row.nameText = Part<Text>(prefab.transform, "name");
		row.battlesText = Part<Text>(prefab.transform, "battles");
		row.winsText = Part<Text>(prefab.transform, "wins");
		row.killsText = Part<Text>(prefab.transform, "kills");
		row.bountyText = Part<Text>(prefab.transform, "bounty");
		// Registered under the same constant that Top writes into templatePath, so the path and
		// the reader change together.
		Resources.Register(TOP_ROW_PATH, prefab);

		// The old outfitting windows' buttons (legacy screens, kept loadable).
		prefab = GameObject.CreatePrefab("module-button");
		// This object has the same name, "module-button", as the first prefab but goes under the
		// other path, "ui/module-button", so the two do not collide as Resources entries.
		prefab.AddComponent<UIModuleButton>();
		Resources.Register("ui/module-button", prefab);
		prefab = GameObject.CreatePrefab("action-button");
		prefab.AddComponent<UIModuleActionButton>();
		Resources.Register("ui/action-button", prefab);
		prefab = GameObject.CreatePrefab("ship-action-button");
		prefab.AddComponent<UIModuleActionButton>();
		Resources.Register("ui/ship-action-button", prefab);

		// Store offers: a starter pack that leads to two more, a repeatable pack and one-time ship packs.
		Offer("offer_1", true, 0.5f);
		// The trailing ids become requiredProductsBefore: offer_1_2 gets [offer_1], offer_1_3 gets
		// [offer_1_2], and a call with none gets an empty list.
		Offer("offer_1_2", true, 0.6f, "offer_1");
		Offer("offer_1_3", true, 0.7f, "offer_1_2");
		Offer("offer_2", false, 0.2f);
		Offer("offer_scout", true, 0.3f);
		Offer("offer_viper", true, 0.35f);
	}

	/// <summary>
	/// Makes one UIStoreOfferMarketItem asset and registers it as "offers/" plus its id, for
	/// example offers/offer_viper; the id is also its name, productId and text. An omitted before
	/// gives an empty array and so an empty list, but an explicit null would make the List
	/// constructor throw.
	/// </summary>
	private static void Offer(string productId, bool once, float discount, params string[] before)
	{
		UIStoreOfferMarketItem item = ScriptableObject.CreateInstance<UIStoreOfferMarketItem>();
		item.name = productId;
		item.productId = productId;
		item.canBuyOnce = once;
		item.discount = discount;
		item.requiredProductsBefore = new List<string>(before);
		item.text = productId;
		Resources.Register("offers/" + productId, item);
	}

	/// <summary>
	/// Creates the scene-root objects first (ship builder, camera rig, look points, hangar, icons,
	/// flares), then the hangar-ui tree. The main menu, battle button and back button are made
	/// before BuildOutfitting because it stores them on UIOutfitting.
	/// </summary>
	public static void Build()
	{
		// The ship mount and the hangar camera rig: root (HangarCamera) > container (orbit) > distance > camera.
		HangarShipBuilder builder = Part<HangarShipBuilder>(null, "ship-builder");
		// The ship builder sits at the scene root, since Part is given no parent.
		builder.shipMountingPoint = new GameObject("ship-mount").transform;
		// With worldPositionStays false the mount keeps a zero local position, so it sits exactly
		// on the builder.
		builder.shipMountingPoint.SetParent(builder.transform, false);

		HangarCamera hangarCamera = Part<HangarCamera>(null, "hangar-camera");
		hangarCamera.cameraContainer = new GameObject("camera-container");
		hangarCamera.cameraContainer.transform.SetParent(hangarCamera.transform, false);
		hangarCamera.cameraDistance = new GameObject("camera-distance");
		hangarCamera.cameraDistance.transform.SetParent(hangarCamera.cameraContainer.transform, false);
		GameObject camera = new GameObject("main-camera");
		// This tag is what Unity's Camera.main looks for, so the rig's camera becomes the main
		// camera.
		camera.tag = "MainCamera";
		camera.transform.SetParent(hangarCamera.cameraDistance.transform, false);
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();
		hangarCamera.handheldController = camera.AddComponent<HandHeldCam>();
		hangarCamera.targetFieldOfView = camera.AddComponent<TargetFieldOfView>();
		hangarCamera.defaultTargetPoint = new GameObject("camera-target");
		hangarCamera.defaultTargetPoint.transform.SetParent(hangarCamera.transform, false);
		hangarCamera.speed = 200f;
		hangarCamera.smooth = 6f;
		hangarCamera.rootSmooth = 4f;
		hangarCamera.xMinAngle = -60f;
		hangarCamera.xMaxAngle = 60f;
		// DefaultCamera reads point 1, ShipsCamera point 2, ShipsetsCamera point 3.
		hangarCamera.lookPoints = new UICameraLookPoint[4];
		// The hangar camera is a root object at the origin, so the world positions below equal the
		// positions relative to it.
		for (int i = 0; i < 4; i++)
		{
			hangarCamera.lookPoints[i] = Part<UICameraLookPoint>(hangarCamera.transform, "look-point-" + i);
			// Point i sits at x = -6 + 4i: point 0 at (-6, 2, -12) and point 3 at (6, 2, -12).
			// Each point turns 20 degrees more about y (point 3 at 60) and all tilt 10 degrees
			// about x.
			hangarCamera.lookPoints[i].transform.position = new Vector3(-6f + 4f * i, 2f, -12f);
			hangarCamera.lookPoints[i].transform.rotation = Quaternion.Euler(10f, 20f * i, 0f);
		}

		Part<Hangar>(null, "hangar");
		Part<UISpriteIconCollection>(null, "icons");
		// The hangar lights' lens flares, switched by the flares setting.
		Part<FXProFlaresController>(null, "flares");

		// The hangar's UI root, found by tag and hidden by GameNetworking when a battle is joined.
		GameObject ui = new GameObject("hangar-ui");
		// Set after the objects above exist; every window built below hangs under this root.
		ui.tag = "hangarui";
		// HangarConsoleScreen searches for windows among this object's children, so it only
		// reports what is built under hangar-ui.
		ui.AddComponent<HangarConsoleScreen>();
		Transform root = ui.transform;

		UIObject main = Part<UIObject>(root, "main-menu");
		UIObject battleButton = Part<UIObject>(root, "battle-button");
		// The back button starts hidden while the main menu and battle button start shown.
		UIObject backButton = Hidden<UIObject>(root, "back-button");

		BuildOutfitting(root, hangarCamera, main, battleButton, backButton);
		BuildStore(root);
		BuildSettings(root);
		BuildProfile(root);
		BuildCommunity(root);

		UITransactionsLog log = Hidden<UITransactionsLog>(root, "transactions-log");
		new GameObject("rows").transform.SetParent(log.transform, false);    // child 0 holds the rows
		// The template is the component on the registered prefab, not an object in this scene.
		log.template = s_transactionRow;

		BuildBattleResult(root);

		UIGameSearchWindow search = Hidden<UIGameSearchWindow>(root, "game-search");
		search.color = "#00B5FF";
		// Each counter is a UIDynamicDescriptionLoader from Loader, with an empty description code
		// and separator and a Text of its own.
		search.rankLabel = Loader(search.transform, "rank", "");
		search.playersOnlineLabel = Loader(search.transform, "players-online", "");
		search.battlesOnlineLabel = Loader(search.transform, "battles-online", "");
		search.playersInBattlesLabel = Loader(search.transform, "players-in-battles", "");
		search.playersInQeueLabel = Loader(search.transform, "players-in-queue", "");
		search.timerLabel = Part<Text>(search.transform, "timer");

		UIServerStatus status = Part<UIServerStatus>(root, "server-status");
		status.color = "#00B5FF";
		status.serverLabel = Loader(status.transform, "server", "");
		status.playersOnlineLabel = Loader(status.transform, "players-online", "");

		// The social banner shows on the 3rd and the 10th hangar data load.
		Hidden<UISocialBanner>(root, "social-banner").showCount = new[] { 2, 9 };

		// The rate-us panel is made with Part, so it starts with no CanvasGroup.
		UISocialRateUs rateUs = Part<UISocialRateUs>(root, "rate-us");
		List<Image> stars = new List<Image>();
		for (int i = 0; i < 5; i++)
		{
			stars.Add(Part<Image>(rateUs.transform, "star-" + i));
			// Each star gets its own Animator on its Image object.
			stars[i].gameObject.AddComponent<Animator>();
		}
		// The private field is named by a string, so the compiler never checks it against
		// UISocialRateUs; the same holds for every SetField call in this class.
		Startup.SetField(rateUs, "stars", stars);

		Part<UIExit>(root, "exit");
		// Handed the same rig that BuildOutfitting receives.
		Part<UICameraControlField>(root, "camera-control").hangarCamera = hangarCamera;

		// The error report form waits inactive until its button activates it (it opens itself on Start).
		UIReportAnErrorForm report = Hidden<UIReportAnErrorForm>(root, "report-error");
		// The form panel starts shown and the result panel hidden, both inside the report object.
		report.form = Part<UIObject>(report.transform, "form");
		report.result = Hidden<UIObject>(report.transform, "result");
		report.emailText = Part<Text>(report.form.transform, "email");
		report.messageText = Part<Text>(report.form.transform, "message");
		report.resultText = Part<Text>(report.result.transform, "result-text");
		report.manualSend = new GameObject("manual-send");
		report.manualSend.transform.SetParent(report.result.transform, false);
		// manual-send and ok are plain objects under the result panel and start inactive.
		report.manualSend.SetActive(false);
		report.ok = new GameObject("ok");
		report.ok.transform.SetParent(report.result.transform, false);
		report.ok.SetActive(false);
		// Deactivated only after every reference is set. HangarConsoleScreen finds it with
		// GameObject.Find, which skips inactive objects, so its report line appears only after the
		// button activates it.
		report.gameObject.SetActive(false);
		Button reportButton = Part<Button>(root, "report-error-button");
		// The listener only activates the object; nothing here resets it when the form is closed.
		reportButton.onClick.AddListener(() => report.gameObject.SetActive(true));
		// HangarButtonTap on the button's own object lets its Click run this listener.
		reportButton.gameObject.AddComponent<HangarButtonTap>();
	}

	/// <summary>
	/// main, battleButton and backButton come from Build, already under the UI root.
	/// </summary>
	private static void BuildOutfitting(Transform root, HangarCamera hangarCamera, UIObject main, UIObject battleButton, UIObject backButton)
	{
		UIOutfitting outfitting = Hidden<UIOutfitting>(root, "outfitting");
		outfitting.main = main;
		outfitting.battleButton = battleButton;
		outfitting.backButton = backButton;
		outfitting.hangarCamera = hangarCamera;
		// 4410 samples in one channel at 44100 Hz make a clip 0.1 seconds long.
		Startup.SetField(outfitting, "selectModuleSound", AudioClip.Create("select-module", 4410, 1, 44100, false));

		outfitting.itemsList = Hidden<UIItemsList>(outfitting.transform, "items-list");
		outfitting.itemsList.outfitting = outfitting;
		outfitting.itemsList.itemTemplate = s_itemButton;
		// The RectTransform takes the place of the new object's Transform; HangarConsoleScreen
		// lists the objects under it that are named with the "item-" prefix.
		outfitting.itemsList.container = Part<RectTransform>(outfitting.itemsList.transform, "items");

		outfitting.itemInfo = Hidden<UIItemInfo>(outfitting.transform, "item-info");
		outfitting.itemInfo.shipsetInfo = Hidden<UIShipsetInfo>(outfitting.itemInfo.transform, "shipset-info");
		outfitting.itemInfo.shipsetInfo.radialsInfo = Radials(outfitting.itemInfo.shipsetInfo.transform);
		outfitting.itemInfo.shipInfo = Hidden<UIShipInfo>(outfitting.itemInfo.transform, "ship-info");
		// The ship set and ship panels each get their own nine dials.
		outfitting.itemInfo.shipInfo.radialsInfo = Radials(outfitting.itemInfo.shipInfo.transform);

		// Labels over the ship: one for the hull (opens the ship list), one for the subsystems, one per weapon mount.
		UIScreenModules modules = Hidden<UIScreenModules>(root, "screen-modules");
		// The screen-modules panel hangs under the UI root, not under outfitting, and is hidden
		// like it.
		outfitting.uiScreenModules = modules;
		// The ship label is a UIScreenShipLabel, which Label's constraint makes a
		// UIScreenModuleLabel; like the subsystems label it has isWeapon false, while the four
		// weapon labels have true.
		modules.ship = Label<UIScreenShipLabel>(modules.transform, "ship-label", outfitting, false);
		modules.subsystems = Label<UIScreenModuleLabel>(modules.transform, "subsystems-label", outfitting, false);
		modules.weaponLabels = new UIScreenModuleLabel[4];
		for (int i = 0; i < modules.weaponLabels.Length; i++)
		{
			modules.weaponLabels[i] = Label<UIScreenModuleLabel>(modules.transform, "weapon-label-" + i, outfitting, true);
		}
	}

	/// <summary>
	/// Gives every label the module-button template from RegisterPrefabs, a count Text and a
	/// buttons container; Slots later prints the direct children of that container.
	/// </summary>
	private static T Label<T>(Transform parent, string name, UIOutfitting outfitting, bool isWeapon) where T : UIScreenModuleLabel
	{
		T label = Part<T>(parent, name);
		label.uiOutfitting = outfitting;
		label.isWeapon = isWeapon;
		label.buttonTemplate = s_moduleButton;
		label.modulesCount = Part<Text>(label.transform, "count");
		label.container = Part<RectTransform>(label.transform, "buttons");
		return label;
	}

	// The nine dials of the ship and ship set panels.
	private static UIRadialInfo[] Radials(Transform parent)
	{
		// Dial i is named radial-i, from radial-0 to radial-8.
		UIRadialInfo[] radials = new UIRadialInfo[9];
		for (int i = 0; i < radials.Length; i++)
		{
			radials[i] = Part<UIRadialInfo>(parent, "radial-" + i);
			// A straight curve from (0, 0) to (1, 1), which returns its input for any t between 0
			// and 1.
			radials[i].animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			radials[i].animationSpeed = 0.3f;
			radials[i].mainLabel = Part<Text>(radials[i].transform, "label");
			radials[i].valueLabel = Part<Text>(radials[i].transform, "value");
			radials[i].percentValueLabel = Part<Text>(radials[i].transform, "percent");
			radials[i].radialMarker = Part<Image>(radials[i].transform, "marker");
		}
		return radials;
	}

	/// <summary>
	/// Six tab buttons and six hidden containers, paired only by name (cr-tab with cr and so on);
	/// nothing here links a button to its container.
	/// </summary>
	private static void BuildStore(Transform root)
	{
		UIStore store = Hidden<UIStore>(root, "store");
		store.SpecialButton = Part<Button>(store.transform, "special-tab");
		store.CRButton = Part<Button>(store.transform, "cr-tab");
		store.CRYButton = Part<Button>(store.transform, "cry-tab");
		store.licenseButton = Part<Button>(store.transform, "license-tab");
		store.consumablesButton = Part<Button>(store.transform, "consumables-tab");
		store.packagesButton = Part<Button>(store.transform, "packages-tab");
		store.SpecialContainer = Hidden<UIObject>(store.transform, "special");
		store.CRContainer = Hidden<UIObject>(store.transform, "cr");
		store.CRYContainer = Hidden<UIObject>(store.transform, "cry");
		store.licenseContainer = Hidden<UIObject>(store.transform, "license");
		store.consumablesContainer = Hidden<UIObject>(store.transform, "consumables");
		store.packagesContainer = Hidden<UIObject>(store.transform, "packages");
		// Both kit counters live in the consumables container.
		Startup.SetField(store, "repairsKitText", Part<Text>(store.consumablesContainer.transform, "repairkit-count"));
		Startup.SetField(store, "shieldKitText", Part<Text>(store.consumablesContainer.transform, "shieldkit-count"));

		// The CRY packs' cards; the CR packs, kits and licences are plain buttons calling PurchaseCR, PurchaseConsumable
		// and License with their ids.
		foreach (string pack in new[] { "540cry", "1400cry", "2900cry", "6075cry", "16000cry", "34000cry" })
		{
			// Cards are named "offer-" plus the pack, for example offer-540cry, the prefix Visible
			// uses to list a shown tab's cards; offerId below gets the pack id without it.
			UIStoreOffer card = StoreOffer(store.CRYContainer.transform, "offer-" + pack, store);
			Startup.SetField(card, "offerId", pack);
		}

		// Special offers are cards made from the offers/ assets, on a template kept inactive.
		UIStoreOfferMarket market = Part<UIStoreOfferMarket>(store.SpecialContainer.transform, "offer-market");
		// The template is built with the same fields as a real card, then deactivated.
		UIStoreOffer template = StoreOffer(market.transform, "offer-template", store);
		// HangarConsoleScreen.Children skips it by name as well as through its inactive state.
		template.gameObject.SetActive(false);
		Startup.SetField(market, "offerReference", template);
		Startup.SetField(market, "offerRect", Part<RectTransform>(market.transform, "offers"));
	}

	private static UIStoreOffer StoreOffer(Transform parent, string name, UIStore store)
	{
		UIStoreOffer card = Part<UIStoreOffer>(parent, name);
		// The RectTransform takes the place of the plain Transform that Part gave the object.
		card.gameObject.AddComponent<RectTransform>();
		card.gameObject.AddComponent<Animator>();
		Startup.SetField(card, "store", store);
		// Read back with GetComponent right after the Animator is added, so the field points at
		// that component.
		Startup.SetField(card, "animator", card.GetComponent<Animator>());
		Startup.SetField(card, "offerButton", Part<Button>(card.transform, "buy"));
		Startup.SetField(card, "offerIcon", Part<Image>(card.transform, "icon"));
		Startup.SetField(card, "offerText", Part<Text>(card.transform, "text"));
		Startup.SetField(card, "offerText2", Part<Text>(card.transform, "text2"));
		Startup.SetField(card, "offerText3", Part<Text>(card.transform, "text3"));
		Startup.SetField(card, "offerPriceText", Part<Text>(card.transform, "price"));
		Startup.SetField(card, "offerDiscountText", Part<Text>(card.transform, "discount"));
		return card;
	}

	private static void BuildSettings(Transform root)
	{
		UISettings settings = Hidden<UISettings>(root, "settings");
		settings.basicButton = Part<Button>(settings.transform, "basic-tab");
		settings.graphicsButton = Part<Button>(settings.transform, "graphics-tab");
		settings.audioButton = Part<Button>(settings.transform, "audio-tab");
		settings.notificationsButton = Part<Button>(settings.transform, "notifications-tab");
		settings.languageButton = Part<Button>(settings.transform, "language-tab");
		settings.socialButton = Part<Button>(settings.transform, "social-tab");
		settings.basicContainer = Hidden<UIObject>(settings.transform, "basic");
		settings.graphicsContainer = Hidden<UIObject>(settings.transform, "graphics");
		settings.audioContainer = Hidden<UIObject>(settings.transform, "audio");
		settings.notificationsContainer = Hidden<UIObject>(settings.transform, "notifications");
		settings.languageContainer = Hidden<UIObject>(settings.transform, "language");
		settings.socialContainer = Hidden<UIObject>(settings.transform, "social");

		// The controls, each wired to its Apply handler as the scene's events were.
		Transform basic = settings.basicContainer.transform;
		// Each helper adds its handler as a runtime listener on the control's onValueChanged.
		settings.controlSensivitySlider = Slider(basic, "control-sensivity", settings.ApplyControlSensivity);
		settings.hudLightIntensitySlider = Slider(basic, "hud-light-intensity", settings.ApplyHudLightIntensitylSensivity);
		settings.markersLightIntensitySlider = Slider(basic, "markers-light-intensity", settings.ApplyMarkersLightIntensitySliderSensivity);
		settings.autoHorizon = Toggle(basic, "auto-horizon", settings.ApplyAutoHorizon);
		// The lambda drops the new bool because ApplyAutoShooting takes no argument; the other
		// parameterless Apply handlers below are wrapped the same way.
		settings.autoShooting = Toggle(basic, "auto-shooting", on => settings.ApplyAutoShooting());
		settings.invertVertical = Toggle(basic, "invert-vertical", on => settings.ApplyVerticalInversion());
		settings.cameraViewMode = Dropdown(basic, "camera-view-mode", settings.ApplyCameraViewMode, "cockpit", "chase");

		Transform graphics = settings.graphicsContainer.transform;
		settings.graphicsDropDown = Dropdown(graphics, "graphics-level", settings.ApplyGraphics, "low", "medium", "high");
		settings.shipsDropDown = Dropdown(graphics, "ships-level", settings.ApplyShips, "low", "medium", "high");
		settings.verticalSync = Toggle(graphics, "vertical-sync", on => settings.ApplyVsync());
		settings.postprocessingSync = Toggle(graphics, "post-processing", on => settings.ApplyPostProcessing());
		settings.flares = Toggle(graphics, "flares", on => settings.ApplyFlares());
		settings.damageIndicator = Toggle(graphics, "damage-indicator", on => settings.ApplyDamageIndicator());

		Transform audio = settings.audioContainer.transform;
		settings.masterSlider = Slider(audio, "master", settings.ApplyMasterLevel);
		settings.systemSlider = Slider(audio, "ship-systems", settings.ApplySystemLevel);
		settings.musicSlider = Slider(audio, "music", settings.ApplyMusicLevel);
		settings.voiceSlider = Slider(audio, "voice", level => settings.ApplyVoiceLevel());
		settings.sfxSlider = Slider(audio, "sfx", settings.ApplySFXLevel);

		// apply is null here, so Dropdown adds no listener and changing the language calls nothing
		// from this code.
		settings.langDropDown = Dropdown(settings.languageContainer.transform, "language", null, "english", "russian");

		// One toggle per push tag, named after it.
		UINotificationSettings notifications = Part<UINotificationSettings>(settings.notificationsContainer.transform, "notification-settings");
		// Each tag's toggle is a child of the tags group named after the tag.
		notifications.toggle = Part<UIToggleGroup>(notifications.transform, "tags");
		// The array is sized 4 apart from tags, so a fifth tag without a larger array throws
		// IndexOutOfRangeException in the loop.
		notifications.toggle.toggles = new Toggle[4];
		string[] tags = { "events", "news", "technical", "store" };
		for (int i = 0; i < tags.Length; i++)
		{
			notifications.toggle.toggles[i] = Part<Toggle>(notifications.toggle.transform, tags[i]);
		}
		settings.notificationSettins = notifications;
	}

	private static Slider Slider(Transform parent, string name, UnityEngine.Events.UnityAction<float> apply)
	{
		// Unlike Dropdown, this helper adds apply without a null check.
		Slider slider = Part<Slider>(parent, name);
		slider.onValueChanged.AddListener(apply);
		return slider;
	}

	private static Toggle Toggle(Transform parent, string name, UnityEngine.Events.UnityAction<bool> apply)
	{
		Toggle toggle = Part<Toggle>(parent, name);
		toggle.onValueChanged.AddListener(apply);
		return toggle;
	}

	private static Dropdown Dropdown(Transform parent, string name, UnityEngine.Events.UnityAction<int> apply, params string[] options)
	{
		Dropdown dropdown = Part<Dropdown>(parent, name);
		// Options are added in the order given to a new dropdown with no options, so value 0 is
		// the first string, for example cockpit for camera-view-mode and low for graphics-level.
		dropdown.AddOptions(new List<string>(options));
		if (apply != null)
		{
			dropdown.onValueChanged.AddListener(apply);
		}
		return dropdown;
	}

	private static void BuildProfile(Transform root)
	{
		UICharacter character = Hidden<UICharacter>(root, "character");
		character.mainButton = Part<Button>(character.transform, "main-tab");
		character.statisticsButton = Part<Button>(character.transform, "statistics-tab");
		character.achievementsButton = Part<Button>(character.transform, "achievements-tab");
		character.mainContainer = Hidden<UIObject>(character.transform, "main");
		character.statisticsContainer = Hidden<UIObject>(character.transform, "statistics");
		character.achievementsContainer = Hidden<UIObject>(character.transform, "achievements");

		// The header: name, rank, experience and the two currencies.
		UICharacterPanel panel = Part<UICharacterPanel>(root, "character-panel");
		// The character panel is made with Part under the UI root, so unlike the character window
		// it has no alpha-0 CanvasGroup.
		panel.nameLabel = Part<Text>(panel.transform, "name");
		panel.rankLabel = Part<Text>(panel.transform, "rank");
		panel.expRadialLabel = Part<Image>(panel.transform, "exp-radial");
		panel.crLabel = Loader(panel.transform, "cr", "");
		panel.cryLabel = Loader(panel.transform, "cry", "");
		panel.expLabel = Loader(panel.transform, "exp", "");
		panel.animationSpeed = 0.5f;
		panel.animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		UIPilotLicense license = Part<UIPilotLicense>(root, "pilot-license");
		license.background = Part<Image>(license.transform, "background");
		license.licenseTypeLabel = Loader(license.transform, "type", "");
		license.licenseValidityLabel = Loader(license.transform, "validity", "");
		license.textsCanvasGroup = Part<CanvasGroup>(license.transform, "texts");
		license.basicLicenseColor = Color.gray;
		license.advancedLicenseColor = Color.yellow;
	}

	/// <summary>
	/// Adds a Text on the loader's own object as currentText and sets empty descriptionCode and
	/// separator; every caller here passes an empty code.
	/// </summary>
	private static UIDynamicDescriptionLoader Loader(Transform parent, string name, string descriptionCode)
	{
		UIDynamicDescriptionLoader loader = Part<UIDynamicDescriptionLoader>(parent, name);
		loader.currentText = loader.gameObject.AddComponent<Text>();
		loader.descriptionCode = descriptionCode;
		loader.separator = "";
		return loader;
	}

	private static void BuildCommunity(Transform root)
	{
		// Only the pilots and weekly-top tabs are built by Top; the other three are plain hidden
		// containers.
		UIPilotsCommunity community = Hidden<UIPilotsCommunity>(root, "pilots-community");
		community.squadButton = Part<Button>(community.transform, "squad-tab");
		community.friendsButton = Part<Button>(community.transform, "friends-tab");
		community.pilotsButton = Part<Button>(community.transform, "pilots-tab");
		community.weeklyTopButton = Part<Button>(community.transform, "weekly-top-tab");
		community.clansButton = Part<Button>(community.transform, "clans-tab");
		community.squadContainer = Hidden<UIObject>(community.transform, "squad");
		community.friendsContainer = Hidden<UIObject>(community.transform, "friends");
		community.pilotsContainer = Top(community.transform, "pilots");
		community.weeklyTopContainer = Top(community.transform, "weekly-top");
		community.clansContainer = Hidden<UIObject>(community.transform, "clans");
	}

	/// <summary>
	/// Adds UIPilotsBattleStatystics to the hidden container with templatePath TOP_ROW_PATH and a
	/// child named rows as container. Visible finds this component on a shown tab and prints the
	/// UIBattleStatisticTopEntity rows it finds under container.
	/// </summary>
	private static UIObject Top(Transform parent, string name)
	{
		UIObject container = Hidden<UIObject>(parent, name);
		UIPilotsBattleStatystics list = container.gameObject.AddComponent<UIPilotsBattleStatystics>();
		list.templatePath = TOP_ROW_PATH;
		list.container = new GameObject("rows").transform;
		list.container.SetParent(container.transform, false);
		return container;
	}

	private static void BuildBattleResult(Transform root)
	{
		UIDetailedBattleResult result = Hidden<UIDetailedBattleResult>(root, "battle-result");
		Transform t = result.transform;
		result.pilotLabel = Part<Text>(t, "pilot");
		result.dateLabel = Part<Text>(t, "date");
		result.durationLabel = Part<Text>(t, "duration");
		result.shipsDestroyedLabel = Part<Text>(t, "ships-destroyed");
		result.shipsLostLabel = Part<Text>(t, "ships-lost");
		result.efficiencyLabel = Part<Text>(t, "efficiency");
		result.standardLabel = Part<Text>(t, "standard");
		result.standardExpLabel = Part<Text>(t, "standard-exp");
		result.standardCRLabel = Part<Text>(t, "standard-cr");
		result.advancedLabel = Part<Text>(t, "advanced");
		result.advancedExpLabel = Part<Text>(t, "advanced-exp");
		result.advancedCRLabel = Part<Text>(t, "advanced-cr");
		result.standardBonusButton = Part<Button>(t, "standard-bonus");
		result.advancedBonusButton = Part<Button>(t, "advanced-bonus");
		result.activateAdvancedButton = Part<Button>(t, "activate-advanced");
		// Three fixed text colours: white for standard, yellow for advanced, grey for deactivated.
		result.standardTextColor = Color.white;
		result.advancedTextColor = Color.yellow;
		result.deactivatedTextColor = Color.gray;
	}

	/// <summary>A new object under parent (or at the scene's root) carrying T.</summary>
	public static T Part<T>(Transform parent, string name) where T : Component
	{
		// The new object starts at the scene root, and is moved only when a parent is given.
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			// With worldPositionStays false the child keeps a zero local position under its
			// parent.
			go.transform.SetParent(parent, false);
		}
		// Returns a T the new object already has, such as its Transform, and adds T only when it
		// is missing.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>A window or panel that starts hidden (its CanvasGroup at alpha 0).</summary>
	public static T Hidden<T>(Transform parent, string name) where T : Component
	{
		// HangarConsoleScreen reads an alpha above 0.99 as shown, so alpha 0 keeps the part hidden
		// until that value is raised.
		T part = Part<T>(parent, name);
		part.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
		return part;
	}
}

/// <summary>
/// Stand-in for a tap on a scene button: `report-error-button Click` clicks the Button on the same object, as the
/// event system would deliver a touch.
/// </summary>
public class HangarButtonTap : MonoBehaviour
{
	/// <summary>
	/// Invokes onClick directly, running every listener without checking Button.interactable; it
	/// needs a Button on the same object.
	/// </summary>
	public void Click()
	{
		GetComponent<Button>().onClick.Invoke();
	}
}

/// <summary>
/// The hangar's screen on the console device: writes the header, the ship on the mount, the open windows and what
/// they list (with the object names to type) whenever one of them changes.
/// </summary>
public class HangarConsoleScreen : MonoBehaviour
{
	/// <summary>
	/// The last text shown for each key, such as "pilot" or "list"; Show compares against it to log
	/// only changes.
	/// </summary>
	private readonly Dictionary<string, string> m_shown = new Dictionary<string, string>();

	/// <summary>
	/// Returns early while there is no user or the user has no ship sets, so nothing is logged
	/// until that data exists.
	/// </summary>
	private void LateUpdate()
	{
		UserInfo user = UserManager.Instance == null ? null : UserManager.Instance.userInfo;
		if (user == null || user.shipSets.Length == 0)
		{
			return;
		}
		Show("pilot", string.Format("{0}, rank {1}, {2} CR, {3} CRY, kits {4} repair / {5} shield, {6}", user.name, BackendManager.GetRank(user.exp).name,
			user.credits, user.crystallit, user.repairskit, user.shieldkit, user.premium ? "advanced licence until " + user.premiumDate : "basic licence"));
		HttpShipset set = user.GetCurrentShipSet();
		// IndexOf plus one gives a 1-based number: the second of three sets prints "set 2 of 3".
		Show("ship", set == null ? "" : string.Format("set {0} of {1}: {2}; weapons {3}; subsystems {4}; on the mount: {5}",
			System.Array.IndexOf(user.shipSets, set) + 1, user.shipSets.Length, BackendManager.GetShip(set.shipId).name, Names(set.weapons), Names(set.subsystems),
			HangarShipBuilder.loadedShip == null ? "nothing" : HangarShipBuilder.loadedShip.name));

		List<string> open = new List<string>();
		// GetComponentsInChildren skips inactive objects, so a window on a deactivated object is
		// not listed.
		foreach (UIWindow window in GetComponentsInChildren<UIWindow>())
		{
			if (window.isOpen)
			{
				open.Add(window.name + Visible(window.transform));
			}
		}
		Show("open", open.Count == 0 ? "no window (the main hangar)" : string.Join("; ", open.ToArray()));
		// Each line is empty unless Find sees its panel shown; an empty text clears the stored
		// line without logging.
		Show("list", Find("items-list") ? Children(Find("items-list").GetComponent<UIItemsList>().container, "item-") : "");
		Show("slots", Find("screen-modules") ? Slots() : "");
		Show("result", Find("battle-result") ? Result() : "");
		Show("transactions", Find("transactions-log") ? Transactions() : "");
		// Skips Find's alpha test, because Hidden gave the form an alpha-0 CanvasGroup; here it is
		// enough that the form is active.
		GameObject report = GameObject.Find("report-error");
		Show("report", report == null ? "" : "error report form open (report-error Send | Close | SendEmailToSupport) " + report.GetComponent<UIReportAnErrorForm>().resultText.text);
	}

	/// <summary>
	/// Text equal to the last one stored for the key is dropped. Empty text is stored but not
	/// logged, so for "list" going from "item-a" to "" and back to "item-a", only the first and
	/// third are printed.
	/// </summary>
	private void Show(string what, string text)
	{
		string shown;
		if (m_shown.TryGetValue(what, out shown) && shown == text)
		{
			return;
		}
		m_shown[what] = text;
		if (!string.IsNullOrEmpty(text))
		{
			Debug.LogFormat("[screen] {0}: {1}", what, text);
		}
	}

	// An object shown on screen: active and its window faded in.
	private GameObject Find(string name)
	{
		// Every name passed here is made by Hidden, so the CanvasGroup lookup finds one;
		// GameObject.Find returns only an active object, the first with that name.
		GameObject go = GameObject.Find(name);
		return go != null && go.GetComponent<CanvasGroup>().alpha > 0.99f ? go : null;
	}

	// The tab or panel children of a window that are faded in, with the buttons they hold.
	private static string Visible(Transform window)
	{
		// Looks only at the window's direct children, the tab containers and panels.
		List<string> parts = new List<string>();
		foreach (Transform child in window)
		{
			CanvasGroup group = child.GetComponent<CanvasGroup>();
			if (group != null && group.alpha > 0.99f && child.gameObject.activeInHierarchy)
			{
				// By default a shown child lists its "offer-" cards, and a leaderboard tab's rows
				// take their place.
				string offers = Children(child, "offer-");
				UIPilotsBattleStatystics top = child.GetComponent<UIPilotsBattleStatystics>();
				if (top != null)
				{
					List<string> rows = new List<string>();
					foreach (UIBattleStatisticTopEntity row in top.container.GetComponentsInChildren<UIBattleStatisticTopEntity>())
					{
						rows.Add(string.Format("{0} {1} ({2} battles, {3} wins, {4} kills, bounty {5})", row.numberText.text, row.nameText.text, row.battlesText.text,
							row.winsText.text, row.killsText.text, row.bountyText.text));
					}
					offers = string.Join(", ", rows.ToArray());
				}
				// A shown child named cry holding two cards gives "cry (offer-540cry
				// offer-1400cry)", and one with nothing to list gives just "cry".
				parts.Add(child.name + (offers.Length > 0 ? " (" + offers + ")" : ""));
			}
		}
		// The leading space lets the result follow the window name, as in "store [cry (...)]".
		return parts.Count == 0 ? "" : " [" + string.Join(", ", parts.ToArray()) + "]";
	}

	private static string Children(Transform parent, string prefix)
	{
		List<string> names = new List<string>();
		// GetComponentsInChildren includes the parent itself and every active descendant at any
		// depth, hence the check against parent below.
		foreach (Transform child in parent.GetComponentsInChildren<Transform>())
		{
			if (child != parent && child.name.StartsWith(prefix) && child.name != "offer-template")
			{
				names.Add(child.name);
			}
		}
		return string.Join(" ", names.ToArray());
	}

	private static string Slots()
	{
		List<string> labels = new List<string>();
		foreach (UIScreenModuleLabel label in GameObject.Find("screen-modules").GetComponentsInChildren<UIScreenModuleLabel>())
		{
			List<string> buttons = new List<string>();
			// Lists only the container's direct children, by object name.
			foreach (Transform button in label.container)
			{
				buttons.Add(button.name);
			}
			labels.Add(label.name + ": " + string.Join(" ", buttons.ToArray()));
		}
		return string.Join("; ", labels.ToArray());
	}

	private static string Names(string[] modules)
	{
		List<string> names = new List<string>();
		foreach (string id in modules)
		{
			// An empty id array gives an empty string.
			names.Add(BackendManager.GetModule(id).name);
		}
		return string.Join(", ", names.ToArray());
	}

	private static string Transactions()
	{
		List<string> rows = new List<string>();
		foreach (UITransactionsLogButton row in GameObject.Find("transactions-log").GetComponentsInChildren<UITransactionsLogButton>())
		{
			// Line breaks in the labels become spaces, so each row stays on one log line.
			rows.Add((row.operationLabel.text + " " + row.valueLabel.text + " " + row.productLabel.text).Replace("\n", " "));
		}
		return string.Join("; ", rows.ToArray());
	}

	private static string Result()
	{
		// Reads the instance through UIDetailedBattleResult.Instance, not through the object Find
		// checked.
		UIDetailedBattleResult result = UIDetailedBattleResult.Instance;
		return string.Format("{0}, {1} destroyed, {2} lost, efficiency {3}, standard {4} {5}, advanced {6} {7}, bonus {8}", result.victoryLabel.activeSelf ? "victory" : "defeat",
			result.shipsDestroyedLabel.text, result.shipsLostLabel.text, result.efficiencyLabel.text, result.standardExpLabel.text, result.standardCRLabel.text,
			result.advancedExpLabel.text, result.advancedCRLabel.text, result.standardBonusButton.interactable ? "available (battle-result GetBonus)" : "taken");
	}
}
