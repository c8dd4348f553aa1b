using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Cameras;

/// <summary>
/// The battle's part of the lost project: the map scenes, the ship, module and charge prefabs the
/// catalogue names, the camera view modes, and the dedicated host's settings from the command line.
/// </summary>
public static partial class Startup
{
	// Layers of the project: 9 ships, 10 charges; "dynamic" takes the shield hit flashes.
	public const int ShipLayer = 9;
	public const int ChargeLayer = 10;
	public const int DynamicLayer = 12;

	public static readonly string[] battleMaps = { "abandoned-mine-base", "damaged-station", "federal-logistic" };

	/// <summary>The ships' camera view modes: 0 behind the ship, 1 in the cockpit.</summary>
	public static List<PlayerCameraViewMode> viewModes;

	static PhysicMaterial s_metal;
	static Material s_shieldMaterial, s_shieldHitMaterial;

	static partial void RegisterBattle(string[] args)
	{
		LayerMask.SetLayerName(ShipLayer, "ship");
		LayerMask.SetLayerName(ChargeLayer, "charge");
		LayerMask.SetLayerName(DynamicLayer, "dynamic");
		s_metal = new PhysicMaterial("metal");
		s_shieldMaterial = new Material(Shader.Find("FXV/FXVShield"));
		s_shieldHitMaterial = new Material(Shader.Find("FXV/FXVShieldHit"));

		viewModes = new List<PlayerCameraViewMode>
		{
			ViewMode("view-outside", new Vector3(0f, 4f, -14f), PlayerCameraTranslationType.moveOutside, true, false),
			ViewMode("view-cockpit", Vector3.zero, PlayerCameraTranslationType.lockMove, false, true)
		};

		RegisterHitFx("fx/hit-metal");
		RegisterHitFx("fx/hit-ground");
		RegisterCharge("charges/laser-bolt", 45f, 900f, 1.2f);
		RegisterCharge("charges/rail-slug", 80f, 1200f, 1f);
		RegisterCharge("charges/plasma-bolt", 110f, 700f, 1.4f);

		RegisterGun("modules/laser-cannon", "charges/laser-bolt");
		RegisterGun("modules/rail-cannon", "charges/rail-slug");
		RegisterGun("modules/plasma-cannon", "charges/plasma-bolt");
		RegisterModule<Radar>("modules/radar");
		RegisterModule<SightingSystem>("modules/sight");
		RegisterModule<AfterburnerInjector>("modules/afterburner");
		RegisterModule<EngineInjector>("modules/engine-injector");
		RegisterModule<ShieldExtender>("modules/shield-extender");
		RegisterModule<HullOptimization>("modules/hull-optimization");
		RegisterModule<ThrustersInjector>("modules/thrusters-injector");
		RegisterModule<ShieldRecharger>("modules/shield-recharger");

		RegisterShip("ships/scout", 2, Faction.USI, 4f);
		RegisterShip("ships/viper", 2, Faction.MARS, 4f);
		RegisterShip("ships/predator", 3, Faction.USI, 4.5f);
		RegisterShip("ships/raptor", 3, Faction.MARS, 4.5f);
		RegisterShip("ships/titan", 4, Faction.USI, 5f);

		SceneManager.RegisterScene("abandoned-mine-base", BuildBattleMap);
		SceneManager.RegisterScene("damaged-station", () =>
		{
			BuildBattleMap();
			DamagedStationAnimationNetworkSync station = new GameObject("station").AddComponent<DamagedStationAnimationNetworkSync>();
			station.speedMod = 1f;
			station.stationParts = new[] { Child(station.gameObject, "ring", Vector3.zero).transform, Child(station.gameObject, "arm", Vector3.zero).transform };
			station.partsSpeed = new[] { new Vector2(0f, 2f), new Vector2(0f, -3f) };
		});
		SceneManager.RegisterScene("federal-logistic", BuildBattleMap);
	}

	/// <summary>
	/// Builds into the current scene what every battle map holds: the level manager and its spawn
	/// points, the death camera, the kill log, the results table and the HUD parts the level's
	/// objects call.
	/// </summary>
	public static void BuildBattleMap()
	{
		LevelManager levelManager = new GameObject("LevelManager").AddComponent<LevelManager>();
		// Spawn point of connection id n is entry n - 1; odd ids fly for team 1 from the south,
		// even ids for team 2 from the north, all facing the middle of the map.
		levelManager.spawnPoints = new Transform[10];
		for (int i = 0; i < levelManager.spawnPoints.Length; i++)
		{
			float side = i % 2 == 0 ? -1f : 1f;
			Transform point = Child(levelManager.gameObject, "spawn-point-" + (i + 1), new Vector3((i / 2 - 2) * 60f, (i / 2 % 2) * 40f, side * 700f)).transform;
			point.rotation = Quaternion.LookRotation(new Vector3(0f, 0f, -side));
			levelManager.spawnPoints[i] = point;
		}

		GameObject handheldObject = new GameObject("HandheldCamera");
		HandheldCameraController handheld = handheldObject.AddComponent<HandheldCameraController>();
		GameObject handheldCamera = Child(handheldObject, "handheld-camera", Vector3.zero);
		handheldCamera.AddComponent<Camera>();
		handheld.hhCam = handheldCamera.AddComponent<HandHeldCam>();
		GameObject zoomCamera = Child(handheldObject, "zoom-camera", Vector3.zero);
		handheld.fovCam = zoomCamera.AddComponent<TargetFieldOfView>();
		zoomCamera.SetActive(false);

		SceneChangeTrigger trigger = new GameObject("SceneChangeTrigger").AddComponent<SceneChangeTrigger>();
		trigger.levelManager = levelManager;
		trigger.handheld = handheld;

		GameObject canvas = new GameObject("BattleCanvas");

		// The kill log colours names by the local player's team; a dedicated host has neither a
		// player nor a screen, so there it stays switched off and the console shows the kills.
		GameObject killLogObject = Child(canvas, "KillLog", Vector3.zero);
		killLogObject.SetActive(!ApplicationManager.Instance.isServer);
		UIKillLogController killLog = killLogObject.AddComponent<UIKillLogController>();
		GameObject killLogText = Child(killLogObject, "kill-log-text", Vector3.zero);
		killLog.textTemplate = killLogText.AddComponent<UIKillLogText2>();
		killLogText.SetActive(false);
		canvas.AddComponent<ConsoleKillLog>();

		GameObject resultsObject = Child(canvas, "BattleResults", Vector3.zero);
		resultsObject.AddComponent<CanvasGroup>().alpha = 0f;
		UIBattleResultsTable results = resultsObject.AddComponent<UIBattleResultsTable>();
		GameObject row = Child(resultsObject, "row", Vector3.zero);
		results.rowTemplate = row.AddComponent<UIPlayerTableInfo>();
		row.SetActive(false);

		HUDDangerMarkersController dangerMarkers = Child(canvas, "DangerMarkers", Vector3.zero).AddComponent<HUDDangerMarkersController>();
		GameObject dangerMarker = Child(dangerMarkers.gameObject, "danger-marker", Vector3.zero);
		SetField(dangerMarkers, "markerReference", dangerMarker.AddComponent<HUDDangerMarkerElement>());
		dangerMarker.SetActive(false);

		GameObject loadingLabel = Child(canvas, "LoadingLabel", Vector3.zero);
		loadingLabel.tag = "loadingLabel";
		loadingLabel.AddComponent<CanvasGroup>();
		loadingLabel.AddComponent<LoadingLabelSwitcher>();
	}

	/// <summary>
	/// The dedicated host's settings, which its launcher passes on the command line:
	/// -server -map &lt;scene&gt; -port &lt;n&gt; -rank &lt;n&gt; -battletime &lt;s&gt; [-blockport &lt;n&gt;].
	/// </summary>
	static partial void ConfigureHost(ApplicationManager applicationManager, GameNetworking gameNetworking)
	{
		applicationManager.blockBattlePort = int.Parse(Argument(arguments, "-blockport", applicationManager.blockBattlePort.ToString()));
		if (System.Array.IndexOf(arguments, "-server") < 0)
		{
			return;
		}
		applicationManager.isServer = true;
		ApplicationManager.currentMap = Argument(arguments, "-map", battleMaps[0]);
		applicationManager.rank = int.Parse(Argument(arguments, "-rank", applicationManager.rank.ToString()));
		applicationManager.battleTime = int.Parse(Argument(arguments, "-battletime", applicationManager.battleTime.ToString()));
		gameNetworking.networkPort = int.Parse(Argument(arguments, "-port", gameNetworking.networkPort.ToString()));
	}

	static PlayerCameraViewMode ViewMode(string name, Vector3 position, PlayerCameraTranslationType moveType, bool showShip, bool showCockpit)
	{
		PlayerCameraViewMode mode = ScriptableObject.CreateInstance<PlayerCameraViewMode>();
		mode.name = name;
		SetField(mode, "cameraPosition", position);
		SetField(mode, "moveType", moveType);
		SetField(mode, "showShip", showShip);
		SetField(mode, "showCockpit", showCockpit);
		return mode;
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		child.transform.localPosition = localPosition;
		return child;
	}

	// A mesh of the given radius: its bounding sphere is what the colliders collide as.
	static Mesh Hull(float radius)
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(-radius, 0f, 0f), new Vector3(radius, 0f, 0f), new Vector3(0f, 0f, radius), new Vector3(0f, 0f, -radius) };
		mesh.triangles = new[] { 0, 2, 1, 0, 1, 3 };
		return mesh;
	}

	/// <summary>
	/// Registers a prefab whose listed reference fields stay empty, as the asset left them: they
	/// are set at run time (a charge's owner when fired, a ship's network behaviour when spawned).
	/// </summary>
	static void RegisterKeepingEmpty(string path, GameObject prefab, Component component, params string[] fields)
	{
		foreach (string field in fields)
		{
			System.Type type = component.GetType();
			System.Reflection.FieldInfo info = null;
			while (info == null)
			{
				info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				type = type.BaseType;
			}
			// Any object stops the engine from making a placeholder while the prefab is finished.
			info.SetValue(component, System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(info.FieldType));
		}
		Resources.Register(path, prefab);
		foreach (string field in fields)
		{
			SetField(component, field, null);
		}
	}

	static void RegisterHitFx(string path)
	{
		GameObject fx = GameObject.CreatePrefab(path);
		fx.AddComponent<FXController>();
		Resources.Register(path, fx);
	}

	static void RegisterCharge(string path, float damage, float speed, float timeLife)
	{
		GameObject prefab = GameObject.CreatePrefab(path);
		prefab.layer = ChargeLayer;
		Rigidbody body = prefab.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		Projectile projectile = prefab.AddComponent<Projectile>();
		projectile.damage = damage;
		projectile.chargeSpeed = speed;
		projectile.timeLife = timeLife;
		projectile.metalHitFxs = new[] { "fx/hit-metal" };
		projectile.groundHitFxs = new[] { "fx/hit-ground" };
		RegisterKeepingEmpty(path, prefab, projectile, "owner", "target");
	}

	static void RegisterGun(string path, string chargePath)
	{
		GameObject prefab = GameObject.CreatePrefab(path);
		Gun gun = prefab.AddComponent<Gun>();
		gun.charge = ((GameObject)Resources.Load(chargePath)).GetComponent<Charge>();
		gun.turretGun = Child(prefab, "turret", Vector3.zero).transform;
		// A turret that turns to the sight's attack point: only such weapons count as on target for auto-fire.
		gun.trackingType = WeaponTurretTrackingType.ROTATION_XY;
		gun.firePoint = new List<Transform> { Child(gun.turretGun.gameObject, "fire-point", new Vector3(0f, 0f, 3f)).transform };
		Child(prefab, "VFXs", Vector3.zero);
		prefab.AddComponent<FXWeaponAnimationHandler>().weapon = gun;
		Resources.Register(path, prefab);
	}

	static void RegisterModule<T>(string path) where T : Subsystem
	{
		GameObject prefab = GameObject.CreatePrefab(path);
		prefab.AddComponent<T>();
		Resources.Register(path, prefab);
	}

	static void RegisterShip(string path, int weaponSlots, Faction faction, float radius)
	{
		GameObject prefab = GameObject.CreatePrefab(path);
		prefab.layer = ShipLayer;
		SpaceShipFighter ship = prefab.AddComponent<SpaceShipFighter>();
		Rigidbody body = prefab.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.drag = 1.5f;
		body.angularDrag = 0.5f;
		SpaceShipPhysicalBasedModel model = prefab.AddComponent<SpaceShipPhysicalBasedModel>();
		model.owner = ship;
		model.rigidBody = body;
		model.zAxisPower = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		model.useAutoHorizont = true;
		ship.spaceShipPhysicalBasedModel = model;
		prefab.AddComponent<MeshFilter>().sharedMesh = Hull(radius);
		prefab.AddComponent<MeshRenderer>();
		prefab.AddComponent<MeshCollider>().sharedMaterial = s_metal;
		prefab.AddComponent<FXSpaceObjectDestroyHandler>();
		prefab.AddComponent<SpaceShipHUDPreset>();

		Child(prefab, "VFXs", Vector3.zero);
		GameObject near = Child(prefab, "SFXNear", Vector3.zero);
		SphereCollider nearCollider = near.AddComponent<SphereCollider>();
		// The fly-by sound trigger is switched on for the local player only.
		nearCollider.isTrigger = true;
		nearCollider.radius = radius;
		nearCollider.enabled = false;
		near.AddComponent<SFXNear>();

		GameObject shield = Child(prefab, "ForceShield", Vector3.zero);
		shield.AddComponent<MeshFilter>().sharedMesh = Hull(radius * 1.5f);
		shield.AddComponent<MeshRenderer>().sharedMaterial = s_shieldMaterial;
		shield.AddComponent<LodSfxController>();
		shield.AddComponent<ForceShield>().hitMaterial = s_shieldHitMaterial;

		ship.weaponMountingPoints = new Transform[weaponSlots];
		for (int i = 0; i < weaponSlots; i++)
		{
			ship.weaponMountingPoints[i] = Child(prefab, "weapon-mount-" + i, new Vector3(i % 2 == 0 ? -1.5f : 1.5f, -0.5f, 1f + i / 2)).transform;
		}
		ship.subsystemsMountingPoint = Child(prefab, "subsystems", Vector3.zero).transform;
		ship.shipMarker = Child(prefab, "marker", Vector3.zero).transform;
		ship.faction = faction;
		SetField(ship, "cameraViewModes", new List<PlayerCameraViewMode>(viewModes));

		RegisterKeepingEmpty(path, prefab, ship, "networkBehaviour");
	}
}

/// <summary>
/// The console's view of the battle: writes each kill and assist LevelManager scores, as the kill
/// log shows them on a screen.
/// </summary>
public class ConsoleKillLog : MonoBehaviour
{
	void Start()
	{
		LevelManager.KillShipEvent += OnKill;
		LevelManager.AssistKillShipEvent += OnAssist;
	}

	void OnDestroy()
	{
		LevelManager.KillShipEvent -= OnKill;
		LevelManager.AssistKillShipEvent -= OnAssist;
	}

	void OnKill(AttackArgs args, int exp, int cr)
	{
		Debug.LogFormat("[kill] {0} destroyed by {1} (+{2} exp, +{3} CR)", Player(args.receiver), Player(args.attacker), exp, cr);
	}

	void OnAssist(AttackArgs args, int exp, int cr)
	{
		Debug.LogFormat("[assist] {0} assisted against {1} (+{2} exp, +{3} CR)", Player(args.attacker), Player(args.receiver), exp, cr);
	}

	static string Player(NetworkInstanceId id)
	{
		GameObject ship = ClientScene.FindLocalObject(id);
		if (ship == null)
		{
			return "?";
		}
		ClientInfo info = LevelManager.Instance.GetClientInfo(ship.GetComponent<NetworkIdentity>().assetId);
		return string.Format("{0} [team {1}]", info.userName, info.group);
	}
}
