using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The player's side of a battle as the lost assets held it: the `player/player-camera` prefab (camera, HUD and its
/// parts), the cockpits, and the `training-navigation` scene with the tutorial mission's panels, triggers, path
/// points, firing range and training targets.
/// </summary>
public static partial class Startup
{
	// Where the tutorial lays out its course: the player starts at the origin facing +z.
	public static readonly Vector3[] directionTargets = { new Vector3(250, 0, 1000), new Vector3(-250, 0, 1000), new Vector3(0, 250, 1000) };
	// Far enough ahead that the ship, still coasting from the afterburner step, reaches them head on.
	public static readonly Vector3[] pathPoints = { new Vector3(0, 0, 2500), new Vector3(200, 0, 4500) };
	public static readonly Vector3 fireRangePoint = new Vector3(200, 0, 6000);
	public static readonly Vector3 fireRange = new Vector3(200, 0, 7200);

	static partial void RegisterTutorial()
	{
		RegisterPlayerCamera();
		RegisterCockpit("defaultCockpit");
		SceneManager.RegisterScene("training-navigation", BuildTrainingNavigation);
	}

	private static GameObject TutorialPart(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	private static void RegisterPlayerCamera()
	{
		GameObject root = GameObject.CreatePrefab("player-camera");
		// Child 0: the game camera that follows the ship (SpaceShipFighter takes GetChild(0)).
		GameObject cameraObject = TutorialPart(root, "game-camera");
		cameraObject.tag = "MainCamera";
		Camera gameCamera = cameraObject.AddComponent<Camera>();
		PlayerCameraController cameraController = cameraObject.AddComponent<PlayerCameraController>();
		GameObject cockpitRoot = TutorialPart(cameraObject, "cockpit-root");
		SetField(cameraController, "cockpitTransformRoot", cockpitRoot.transform);

		Camera hudCamera = TutorialPart(root, "hud-camera").AddComponent<Camera>();
		GameObject hud = TutorialPart(root, "hud");
		hud.AddComponent<CanvasGroup>();
		HUDController hudController = hud.AddComponent<HUDController>();
		HUDCustomizeController customize = hud.AddComponent<HUDCustomizeController>();
		// One colour preset for every preset a ship can name.
		List<HUDCustomizePreset> presets = new List<HUDCustomizePreset>();
		foreach (HudColorPreset type in Enum.GetValues(typeof(HudColorPreset)))
		{
			HUDCustomizePreset preset = new HUDCustomizePreset();
			SetField(preset, "presetType", type);
			presets.Add(preset);
		}
		SetField(customize, "presetList", presets);

		// The steering field and the throttle button take drags; the console reaches them by these names.
		GameObject cursorObject = TutorialPart(hud, "hud-cursor");
		HUDControlCursor cursor = cursorObject.AddComponent<HUDControlCursor>();
		cursorObject.AddComponent<TouchScreen>();
		cursor.gameCamera = gameCamera;
		cursor.hudCamera = hudCamera;
		GameObject throttleObject = TutorialPart(hud, "hud-throttle");
		HUDThrottleButton throttle = throttleObject.AddComponent<HUDThrottleButton>();
		throttleObject.AddComponent<TouchScreen>();
		throttle.doubleClickDelay = 0.3f;
		throttle.smooth = 5f;

		// The kit buttons (hidden in the tutorial): `hud-repair-kit Use`, `hud-shield-kit Use`.
		GameObject consumables = TutorialPart(hud, "hud-consumables");
		hudController.consumbalesList = consumables.AddComponent<RectTransform>();
		SetField(TutorialPart(consumables, "hud-repair-kit").AddComponent<HUDConsumable>(), "consmbaleType", ConsumableType.Repair);
		SetField(TutorialPart(consumables, "hud-shield-kit").AddComponent<HUDConsumable>(), "consmbaleType", ConsumableType.ShieldCharge);

		GameObject statistics = TutorialPart(hud, "hud-combat-statistics");
		HUDCombatStatistics combatStatistics = statistics.AddComponent<HUDCombatStatistics>();
		combatStatistics.alliesSidePoint = TutorialPart(statistics, "allies-points").AddComponent<Text>();
		combatStatistics.enemySidePoint = TutorialPart(statistics, "enemy-points").AddComponent<Text>();
		GameObject combatMessage = TutorialPart(statistics, "combat-message");
		combatStatistics.combatMessage = combatMessage.AddComponent<HUDCombatMessage>();
		combatStatistics.combatMessage.mainMessage = TutorialPart(combatMessage, "main").AddComponent<Text>();
		combatStatistics.combatMessage.seconMessage = TutorialPart(combatMessage, "second").AddComponent<Text>();
		combatStatistics.combatMessage.messageGroup = combatMessage.AddComponent<CanvasGroup>();
		HUDMessages messages = TutorialPart(hud, "hud-messages").AddComponent<HUDMessages>();
		GameObject messageTemplate = GameObject.CreatePrefab("hud-message");
		messageTemplate.AddComponent<Animator>();
		messages.textTemplate = messageTemplate.AddComponent<UIKillLogText>();

		GameObject markers = TutorialPart(root, "hud-markers");
		HUDMarkersController markersController = markers.AddComponent<HUDMarkersController>();
		markersController.MarkersCanvas = markers.AddComponent<CanvasGroup>();
		markersController.gameCamera = gameCamera;
		markersController.hudCamera = hudCamera;
		GameObject markerTemplate = GameObject.CreatePrefab("target-marker");
		markerTemplate.AddComponent<RectTransform>();
		markerTemplate.AddComponent<Animator>();
		// The marker's target is set when it is made for one; it keeps no placeholder.
		HUDTargetMarker targetMarker = markerTemplate.AddComponent<HUDTargetMarker>();
		targetMarker.target = (SpaceObject)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(SpaceObject));
		markersController.markerTemplate = markerTemplate.GetComponent<RectTransform>();

		hudController.weaponMarkerReference = WeaponMarker("weapon-marker", false);
		hudController.weaponMissileMarkerReference = WeaponMarker("weapon-missiles-marker", true);
		hudController.weaponTurretMarkerReference = WeaponMarker("weapon-turret-marker", false);
		hudController.weaponMarkersPositions = new RectTransform[6];
		for (int i = 0; i < hudController.weaponMarkersPositions.Length; i++)
		{
			hudController.weaponMarkersPositions[i] = TutorialPart(hud, "weapon-position-" + i).AddComponent<RectTransform>();
		}
		hudController.hudCamera = hudCamera;
		hudController.controlCursor = cursor;
		hudController.throttle = throttle;
		hudController.hudCombatStatistics = combatStatistics;
		hudController.hudMessages = messages;

		cameraController.cursor = cursor;
		cameraController.hudController = hudController;
		cameraController.hudMarkers = markersController;
		Resources.Register("player/player-camera", root);
		targetMarker.target = null;
	}

	private static HUDWeaponMarker WeaponMarker(string name, bool missiles)
	{
		GameObject marker = GameObject.CreatePrefab(name);
		marker.AddComponent<RectTransform>();
		if (!missiles)
		{
			return marker.AddComponent<HUDWeaponMarker>();
		}
		HUDWeaponMissilesMarker missilesMarker = marker.AddComponent<HUDWeaponMissilesMarker>();
		GameObject container = TutorialPart(marker, "container");
		container.AddComponent<GridLayoutGroup>();
		SetField(missilesMarker, "container", container.AddComponent<RectTransform>());
		GameObject missile = TutorialPart(marker, "missile");
		missile.AddComponent<Image>();
		missile.AddComponent<HUDCustomizeElement>();
		SetField(missilesMarker, "missileReference", missile.GetComponent<Image>());
		return missilesMarker;
	}

	private static void RegisterCockpit(string name)
	{
		GameObject cockpit = GameObject.CreatePrefab(name);
		cockpit.AddComponent<CockpitController>();
		Resources.Register("cockpits/" + name, cockpit);
	}

	private static void BuildTrainingNavigation()
	{
		BuildBattleMap();
		// The player (connection 1) starts at the origin facing +z, where the course is laid out.
		LevelManager levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
		levelManager.spawnPoints[0].position = Vector3.zero;
		levelManager.spawnPoints[0].rotation = Quaternion.identity;

		GameObject missionObject = new GameObject("tutorial");
		missionObject.AddComponent<CanvasGroup>();
		TutorialMission mission = missionObject.AddComponent<TutorialMission>();
		missionObject.AddComponent<TutorialConsoleScreen>();
		GameObject button = TutorialPart(missionObject, "action-button");
		button.AddComponent<Button>();
		mission.actionButton = button.AddComponent<UIActionButton>();
		mission.helpers = TutorialPart(missionObject, "helpers").AddComponent<TutorialHelpersContainer>();

		GameObject direction = new GameObject("direction-trigger");
		mission.directionTrigger = direction.AddComponent<TutorialPlayerDirection>();
		mission.directionTrigger.activationAngle = 8f;
		mission.directionTrigger.activationTargets = new SpaceObject[directionTargets.Length];
		for (int i = 0; i < directionTargets.Length; i++)
		{
			mission.directionTrigger.activationTargets[i] = AddTrainingTarget(direction, "direction-target-" + i, directionTargets[i]);
			mission.directionTrigger.activationTargets[i].gameObject.SetActive(false);
		}

		mission.throttleTrigger = new GameObject("throttle-trigger").AddComponent<ThrottleTrigger>();
		mission.stopTrigger = new GameObject("stop-trigger").AddComponent<ThrottleTrigger>();
		mission.forsageTrigger = new GameObject("forsage-trigger").AddComponent<ForsageTrigger>();
		mission.shipDestroyTrigger = new GameObject("ship-destroy-trigger").AddComponent<ShipDeathTrigger>();
		mission.lockTrigger = new GameObject("lock-trigger").AddComponent<LockTargetTrigger>();
		mission.reloadTrigger = new GameObject("reload-trigger").AddComponent<ReloadTrigger>();

		GameObject path = new GameObject("path");
		mission.pathPointController = path.AddComponent<PathPointController>();
		mission.pathPointController.pathPoints = new PathPointTrigger[pathPoints.Length];
		for (int i = 0; i < pathPoints.Length; i++)
		{
			mission.pathPointController.pathPoints[i] = PathPoint(path, "path-point-" + i, pathPoints[i]);
		}
		mission.fireRangePoint = PathPoint(null, "fire-range-point", fireRangePoint);

		GameObject range = new GameObject("fire-range");
		range.transform.position = fireRange;
		mission.fireRange = range.transform;
		for (int i = 0; i < 3; i++)
		{
			AddTrainingTarget(range, "training-target-" + i, fireRange + new Vector3(-60 + 60 * i, -40, 0));
		}
	}

	private static PathPointTrigger PathPoint(GameObject parent, string name, Vector3 position)
	{
		GameObject point = parent == null ? new GameObject(name) : TutorialPart(parent, name);
		point.transform.position = position;
		PathPointTrigger trigger = point.AddComponent<PathPointTrigger>();
		trigger.radius = 200f;
		point.SetActive(false);
		return trigger;
	}

	// A training target: a plain space object tagged "info", no network identity, always shown as locked.
	private static SpaceObject AddTrainingTarget(GameObject parent, string name, Vector3 position)
	{
		GameObject target = TutorialPart(parent, name);
		target.tag = "info";
		target.transform.position = position;
		SpaceObject spaceObject = target.AddComponent<SpaceObject>();
		spaceObject.alwaysLockedTarget = true;
		spaceObject.hullArmor = 100f;
		target.AddComponent<SphereCollider>().radius = 20f;
		target.AddComponent<TrainingTarget>();
		return spaceObject;
	}
}

/// <summary>
/// The training target's script: registers it among the space objects when it comes on, so the radar and the HUD
/// markers see it. It has no network identity: the placeholder made for its network behaviour field goes.
/// </summary>
public class TrainingTarget : MonoBehaviour
{
	private void Awake()
	{
		SpaceObject spaceObject = GetComponent<SpaceObject>();
		SpaceShipNetworkBehaviour placeholder = spaceObject.networkBehaviour;
		spaceObject.Init();
		if (placeholder != null)
		{
			Destroy(placeholder.gameObject);
		}
	}
}

/// <summary>
/// Stand-in for the touch screen: the console drags or taps the HUD control it sits on, as a finger would.
/// `hud-cursor Drag "dx dy"` steers (screen pixels), `hud-throttle Drag "0 dy"` moves the throttle, and
/// `hud-throttle Click` taps the throttle button. `hud-cursor Follow` is a finger held on the cursor: every frame it
/// drags the cursor onto the tutorial's marked point or target, leading a moving one, until a drag replaces it.
/// </summary>
public class TouchScreen : MonoBehaviour
{
	// How far beyond the aim point the finger goes, and how much of its rate of closing (per second) it takes off.
	const float FOLLOW_GAIN = 3f;
	const float FOLLOW_DAMPING = 0.5f;

	private bool m_following;
	// Where the aim point was off the nose in the last frame (ship axes).
	private Vector3 m_lastOffset;

	public void Drag(string delta)
	{
		m_following = false;
		string[] parts = delta.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
		Drag(new Vector2(float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)));
	}

	public void Follow()
	{
		m_following = true;
		m_lastOffset = Vector3.zero;
	}

	private void Drag(Vector2 delta)
	{
		PointerEventData data = new PointerEventData();
		data.delta = delta;
		foreach (IDragHandler handler in GetComponents<IDragHandler>())
		{
			handler.OnDrag(data);
		}
		foreach (IEndDragHandler handler in GetComponents<IEndDragHandler>())
		{
			handler.OnEndDrag(data);
		}
	}

	private void Update()
	{
		if (!m_following || PlayerInput.Instance == null || Time.deltaTime <= 0f)
		{
			return;
		}
		TutorialMission[] missions = FindObjectsOfType<TutorialMission>();
		Transform marked = missions.Length == 0 ? null : TutorialConsoleScreen.Marked(missions[0]);
		if (marked == null)
		{
			return;
		}
		// The ship swings past a heading it is turned to: the finger goes beyond the aim point while it is off the
		// nose and eases back as it closes.
		Transform ship = PlayerInput.Instance.spaceShip.transform;
		Vector3 offset = ship.InverseTransformDirection((TutorialConsoleScreen.AimPoint(marked) - ship.position).normalized);
		Vector3 closing = (offset - m_lastOffset) / Time.deltaTime;
		m_lastOffset = offset;
		offset.x = offset.x * FOLLOW_GAIN + closing.x * FOLLOW_DAMPING;
		offset.y = offset.y * FOLLOW_GAIN + closing.y * FOLLOW_DAMPING;
		Drag(TutorialConsoleScreen.DragTo(ship.position + ship.TransformDirection(offset)));
	}

	public void Click()
	{
		foreach (IPointerClickHandler handler in GetComponents<IPointerClickHandler>())
		{
			handler.OnPointerClick(new PointerEventData());
		}
	}
}

/// <summary>
/// The tutorial's screen on the console device: writes each step's panel or task with the lines that act on it, and
/// while a task has a marked point or target, where the marker is as the drag that puts the cursor on it.
/// </summary>
public class TutorialConsoleScreen : MonoBehaviour
{
	private TutorialMission.TutorialState m_state = (TutorialMission.TutorialState)(-1);
	private string m_message;
	private float m_nextMarker;

	private void LateUpdate()
	{
		TutorialMission mission = GetComponent<TutorialMission>();
		if (HUDController.Instance == null || PlayerInput.Instance == null)
		{
			return;
		}
		HUDCombatMessage combatMessage = HUDController.Instance.hudCombatStatistics.combatMessage;
		string message = combatMessage.mainMessage.text + " " + combatMessage.seconMessage.text;
		if (message != m_message)
		{
			m_message = message;
			Debug.LogFormat("[screen] message: {0}", message.Trim());
		}
		if (mission.currentState != m_state)
		{
			m_state = mission.currentState;
			Debug.LogFormat("[screen] tutorial step {0}: {1}", m_state, Hint(m_state));
			m_nextMarker = 0f;
		}
		Transform marked = Marked(mission);
		if (marked != null && Time.time >= m_nextMarker)
		{
			m_nextMarker = Time.time + (m_state == TutorialMission.TutorialState.attackingTheTarget ? 1f : 3f);
			Vector2 drag = DragTo(AimPoint(marked));
			Debug.LogFormat("[screen] marker {0}, {1:F0} m: type \"hud-cursor Drag {2}\" or \"hud-cursor Follow\"", marked.name,
				Vector3.Distance(marked.position, PlayerInput.Instance.spaceShip.transform.position), string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F0} {1:F0}", drag.x, drag.y));
		}
	}

	private static string Hint(TutorialMission.TutorialState state)
	{
		switch (state)
		{
			case TutorialMission.TutorialState.changingDirection:
				return "aim at the marked points: \"hud-cursor Drag <dx> <dy>\", or hold the cursor on them: \"hud-cursor Follow\"";
			case TutorialMission.TutorialState.changingThrottle:
				return "full throttle: \"hud-throttle Drag 0 216\" (or hold \"key W\")";
			case TutorialMission.TutorialState.changingForsage:
				return "afterburner: \"key LeftShift\" (or \"hud-throttle Click\")";
			case TutorialMission.TutorialState.navigationProcess:
			case TutorialMission.TutorialState.toFiringRangeProcess:
				return "fly to the marked point: \"hud-throttle Drag 0 216\", steer with \"hud-cursor Drag <dx> <dy>\" or \"hud-cursor Follow\"";
			case TutorialMission.TutorialState.attackTheTarget:
				return "steer the target under the cursor and hold it there until it is locked (\"hud-cursor Follow\"); \"key E\" retargets";
			case TutorialMission.TutorialState.attackingTheTarget:
				return "destroy the target: \"hud-cursor Follow\" keeps it under the cursor; close in at full throttle (\"hud-throttle Drag 0 216\"), "
					+ "stop (\"hud-throttle Drag 0 -216\") once the marker shows it within 450 m and let it come; auto-fire shoots on lock, \"key Space\" by hand";
			case TutorialMission.TutorialState.weaponsReloadingProcess:
				return "reload: type \"weapon-marker(Clone) Reload\" (the weapon marker's button)";
			case TutorialMission.TutorialState.finish:
				return "type \"action-button OnButtonPressed\" (TO HANGAR)";
			default:
				return "type \"action-button OnButtonPressed\"";
		}
	}

	/// <summary>The point or target the current task marks, if any.</summary>
	public static Transform Marked(TutorialMission mission)
	{
		switch (mission.currentState)
		{
			case TutorialMission.TutorialState.changingDirection:
				foreach (SpaceObject target in mission.directionTrigger.activationTargets)
				{
					if (target.gameObject.activeSelf)
					{
						return target.transform;
					}
				}
				return null;
			case TutorialMission.TutorialState.navigationProcess:
				foreach (PathPointTrigger point in mission.pathPointController.pathPoints)
				{
					if (point.gameObject.activeSelf)
					{
						return point.transform;
					}
				}
				return null;
			case TutorialMission.TutorialState.toFiringRangeProcess:
				return mission.fireRangePoint.gameObject.activeSelf ? mission.fireRangePoint.transform : null;
			case TutorialMission.TutorialState.attackTheTarget:
			case TutorialMission.TutorialState.attackingTheTarget:
				AIShipFighter bot = FindObjectsOfType<AIShipFighter>().Length > 0 ? FindObjectsOfType<AIShipFighter>()[0] : null;
				return bot != null && bot.GetComponent<SpaceShip>().enabled ? bot.transform : null;
			default:
				return null;
		}
	}

	/// <summary>Where to steer for a marked object: the lead marker once the radar has locked it, else the object.</summary>
	public static Vector3 AimPoint(Transform marked)
	{
		Radar radar = PlayerInput.Instance.spaceShip.GetRadar();
		if (radar != null && radar.currentTarget != null && radar.currentTarget.transform == marked)
		{
			return radar.interceptPoint;
		}
		return marked.position;
	}

	/// <summary>The drag (in screen pixels, as HUDControlCursor scales it) that turns the ship's heading to a point.</summary>
	public static Vector2 DragTo(Vector3 position)
	{
		HUDControlCursor cursor = HUDController.Instance.controlCursor;
		// The cursor stands for a heading (from the ship), as HUDControlCursor projects it.
		Vector3 heading = position - PlayerInput.Instance.spaceShip.transform.position;
		Vector3 screen = cursor.gameCamera.WorldToScreenPoint(cursor.gameCamera.transform.position + heading);
		Vector3 offset = screen - cursor.cursorImage.transform.position;
		if (screen.z <= 0f)
		{
			// Behind the camera: turn away from the centre, as far as a drag goes.
			offset = -offset.normalized * Screen.height;
		}
		float scale = Screen.height * 0.01f * PlayerPrefs.GetFloat("control-sensivity", 0.5f) * (PlayerPrefs.GetInt("invert-vertical") == 1 ? -1 : 1);
		return new Vector2(offset.x / Mathf.Abs(scale), offset.y / scale);
	}
}
