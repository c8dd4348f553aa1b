/*
 * Configures a fighter ship for one of several roles and handles its weapons, subsystems,
 * targeting and visibility. SetObjectType picks the role: a static dummy, or an AI ship with added
 * AI components. SetupTransform stores a start pose, which OnStartClient and OnStartLocalPlayer
 * later apply. Those two methods initialise weapons and subsystems and reset shield, armor and
 * fuel. OnStartLocalPlayer also enables physics and input and, in a screen-fade callback, creates
 * the camera whose view-mode changes drive OnChangeViewMode. Each frame, Update refreshes a cached
 * on-target flag and, once, silences audio on copies that are not the local player.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class SpaceShipFighter : SpaceShip
{
	/// <summary>
	/// Raised by SetTarget with the newly chosen target.
	/// </summary>
	public System.Action<SpaceShip> SetTargetEvent;
	/// <summary>
	/// Raised by UnsetTarget with the argument as given, even when it is null.
	/// </summary>
	public System.Action<SpaceShip> UnsetTargetEvent;
	public SpaceShip currentTarget { get; private set; }

	public int subsystemSlots;
	public int weaponSlots;
	public Transform[] weaponMountingPoints;
	public Transform subsystemsMountingPoint;
	/// <summary>
	/// Slots may be null and every loop here skips them; a subsystem's list index is passed to its
	/// Init.
	/// </summary>
	public List<Subsystem> subsystems = new List<Subsystem>();
	public List<Weapon> weapons = new List<Weapon>();
	public Transform shipMarker;

	/// <summary>
	/// Created in OnStartLocalPlayer's fade callback; OnDestroy unsubscribes from its view-mode
	/// event.
	/// </summary>
	PlayerCameraController currentCameraController;

	/// <summary>
	/// Refreshed each Update from CheckWeaponOnTarget and returned by IsWeaponOnTargets.
	/// </summary>
	bool isWeaponOnTarget = false;
	/// <summary>
	/// Latch so Update disables audio on a non-local copy only once.
	/// </summary>
	bool m_audioIsDisabled = false;

	/// <summary>
	/// Static, so listeners hear about any fighter becoming the local player, raised only after its
	/// camera is set up.
	/// </summary>
	public static event System.Action<SpaceShip> OnLocalPlayerSpawn;

	/// <summary>
	/// Only stores the pose, so it must be called before OnStartClient or OnStartLocalPlayer, which
	/// read it.
	/// </summary>
	public void SetupTransform(Vector3 position, Quaternion rotation)
	{
		startPosition = position;
		startRotation = rotation;
	}

	/// <summary>
	/// A dummy gets frozen physics with this script, the physics model, the destroy FX and its VFX
	/// and near-sound children all off. An AI ship gains AI components. Any other type only records
	/// objectType.
	/// </summary>
	public override void SetObjectType(ResourceBuildManager.BuildType type)
	{
		objectType = type;

		switch (objectType)
		{
			case ResourceBuildManager.BuildType.dummy:
				gameObject.GetComponent<Rigidbody>().isKinematic = true;
				gameObject.GetComponent<SpaceShipFighter>().enabled = false;
				gameObject.GetComponent<SpaceShipPhysicalBasedModel>().enabled = false;
				gameObject.GetComponent<FXSpaceObjectDestroyHandler>().enabled = false;
				gameObject.transform.Find("VFXs").gameObject.SetActive(false);
				gameObject.transform.Find("SFXNear").gameObject.SetActive(false);
				break;
			case ResourceBuildManager.BuildType.ai:
				AIShipFighter aiFighter = gameObject.AddComponent<AIShipFighter>();
				aiFighter.group = objectGroup;
				// Rank sets the AI fire band: rank 4 gives 200 to 750, ranks 2 and 3 share 150 to
				// 700, and any rank outside 1 to 5 falls to 150 to 1000.
				switch (ApplicationManager.Instance.rank)
				{
					case 1:
						aiFighter.maxFireRange = 600;
						aiFighter.minFireRange = 100;
						break;
					case 2:
						aiFighter.maxFireRange = 700;
						aiFighter.minFireRange = 150;
						break;
					case 3:
						aiFighter.maxFireRange = 700;
						aiFighter.minFireRange = 150;
						break;
					case 4:
						aiFighter.maxFireRange = 750;
						aiFighter.minFireRange = 200;
						break;
					case 5:
						aiFighter.maxFireRange = 800;
						aiFighter.minFireRange = 250;
						break;
					default:
						aiFighter.maxFireRange = 1000;
						aiFighter.minFireRange = 150;
						break;
				}

				// The auto-target helper sits on a child at the ship's own position and rotation,
				// so it moves with the ship.
				AIAutoTargetExtension aiAutoTarget = new GameObject("AIAutoTargetExtension").AddComponent<AIAutoTargetExtension>();
				aiAutoTarget.transform.SetParent(transform);
				aiAutoTarget.transform.localPosition = Vector3.zero;
				aiAutoTarget.transform.localRotation = Quaternion.identity;
				aiAutoTarget.targetingRange = 2000.0f;

				gameObject.transform.Find("SFXNear").gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Initialises weapons and shows subsystems without touching physics, input or the weapons'
	/// enabled flag.
	/// </summary>
	public void HangarModulesInit()
	{
		for (int i = 0; i < weapons.Count; i++)
		{
			if (weapons[i] == null)
				continue;
			weapons[i].Init(this, i);
		}

		for (int i = 0; i < subsystems.Count; ++i)
		{
			if (subsystems[i] == null)
				continue;
			subsystems[i].Init(this, i);
			subsystems[i].gameObject.SetActive(true);
		}
	}

	public void OnStartClient()
	{
		Init();

		for (int i = 0; i < weapons.Count; ++i)
		{
			if (weapons[i] == null)
				continue;
			weapons[i].Init(this, i);
			weapons[i].enabled = true;
		}
				
		// Physics starts kinematic with the physics model off; only the AI branch below switches
		// them back on.
		gameObject.GetComponent<Rigidbody>().isKinematic = true;
		gameObject.GetComponent<SpaceShipPhysicalBasedModel>().enabled = false;

		for (int i = 0; i < subsystems.Count; ++i)
		{
			if (subsystems[i] == null)
				continue;

			// Subsystems are initialised only where networkBehaviour reports a server; every other
			// copy deactivates them.
			if (networkBehaviour.isServer)
			{
				subsystems[i].Init(this, i);
				subsystems[i].gameObject.SetActive(true);
			}
			else
				subsystems[i].gameObject.SetActive(false);
		}

		currentShieldCapacity = shieldCapacity;
		currentHullArmor = hullArmor;
		currentFuel = forsageFuel;

		// The pose is applied after activation, using the values stored by SetupTransform.
		gameObject.SetActive(true);
		transform.position = startPosition;
		transform.rotation = startRotation;

		if (objectType == ResourceBuildManager.BuildType.ai)
		{
			networkBehaviour.OnStartAI();
			spaceShipPhysicalBasedModel.Init();
			gameObject.GetComponent<Rigidbody>().isKinematic = false;
			// A MeshCollider on a non-kinematic Rigidbody must be convex in Unity.
			gameObject.GetComponent<MeshCollider>().convex = true;
			gameObject.GetComponent<SpaceShipPhysicalBasedModel>().enabled = true;
			gameObject.GetComponent<AIShipFighter>().Init(Vector3.zero, 2000.0f);
		}
		// Every copy gets one, so a kit also acts on the host's copy, which decides damage.
		gameObject.AddComponent<ConsumablesManager>().Init(this);
	}

	/// <summary>
	/// Subsystems are initialised before the physics model.
	/// </summary>
	public void OnStartLocalPlayer()
	{
		for (int i = 0; i < weapons.Count; ++i)
		{
			if (weapons[i] == null)
				continue;
			weapons[i].Init(this, i);
			weapons[i].enabled = true;
		}

		for (int i = 0; i < subsystems.Count; ++i)
		{
			if (subsystems[i] == null)
				continue;
			subsystems[i].Init(this, i);
			subsystems[i].gameObject.SetActive(true);
		}
		// After the subsystems, so the mass includes Hull Optimization.
		spaceShipPhysicalBasedModel.Init();

        currentShieldCapacity = shieldCapacity;
        currentHullArmor = hullArmor;
        currentFuel = forsageFuel;

        // Physics is enabled here, along with a PlayerInput component.
        gameObject.GetComponent<Rigidbody>().isKinematic = false;
		gameObject.GetComponent<MeshCollider>().convex = true;
		gameObject.GetComponent<SpaceShipPhysicalBasedModel>().enabled = true;
		gameObject.AddComponent<PlayerInput>().Init();
		// OnStartClient may already have added a ConsumablesManager, so a second one is added only
		// when none exists.
		if (GetComponent<ConsumablesManager>() == null)
			gameObject.AddComponent<ConsumablesManager>().Init(this);

		transform.GetComponentInChildren<SphereCollider>().enabled = true;

		// Camera creation runs in the callback given to the fade, so the spawn event fires only
		// after that callback creates the camera.
		UIGlobalScreenFade.FadeTo(1.0f, 0.5f, () =>
		{
			GameObject cameraController = ResourceLoader.Instance.Load("player/player-camera", false);
			// The controller lives on the first child of the instantiated prefab; the root object
			// itself is not kept.
			currentCameraController = Instantiate(cameraController).transform.GetChild(0).GetComponent<PlayerCameraController>();
			currentCameraController.transform.position = startPosition;
			currentCameraController.transform.rotation = startRotation;
			currentCameraController.gameObject.SetActive(true);

			// Subscribing and then applying the current mode at once makes the ship's visibility
			// match the camera's starting view.
			currentCameraController.OnViewModeChangeEvent += OnChangeViewMode;
			currentCameraController.Init(this);
			currentCameraController.hudMarkers.Init();

			OnChangeViewMode(currentCameraController.GetCurrentViewMode());

			if (OnLocalPlayerSpawn != null)
			{
				OnLocalPlayerSpawn(this);
			}
		});
	}

	/// <summary>
	/// One flag from the view mode shows or hides hull meshes, thruster and jet effects, and weapon
	/// meshes. Highlights also need CanEnableHighlights, and the shield also needs its
	/// LodSfxController to report show.
	/// </summary>
	public void OnChangeViewMode(PlayerCameraViewMode mode)
	{
		bool isShow = mode.GetShowShipMode();
		
		foreach (MeshRenderer meshRenderer in GetMeshRenderers())
		{
			meshRenderer.enabled = isShow;
		}

		FXThrusters fxThrusters = transform.GetComponentInChildren<FXThrusters>();

		if (fxThrusters != null)
		{
			fxThrusters.StateRenders(isShow);
		}

		FXShipHiglightController shipHighlights = transform.GetComponent<FXShipHiglightController>();

		if (shipHighlights != null)
		{
			shipHighlights.StateHighlights(isShow && shipHighlights.CanEnableHighlights());
		}

		// Inactive objects are included so a shield hidden earlier can be found and shown again.
		ForceShield shield = transform.GetComponentInChildren<ForceShield>(true);

		if (shield != null)
		{
			Utilities.SetActiveFast(shield.gameObject, shield.GetComponent<LodSfxController>().IsShow() && isShow);
		}

		FXEngineJetFlame[] fxEnginejetFlame = transform.GetComponentsInChildren<FXEngineJetFlame>();

		foreach (FXEngineJetFlame jetFlame in fxEnginejetFlame)
		{
			jetFlame.StateRenders(isShow);
		}

		FXEngineJetForsage[] fxEngineJetForsages = transform.GetComponentsInChildren<FXEngineJetForsage>();

		foreach (FXEngineJetForsage jetForsage in fxEngineJetForsages)
		{
			jetForsage.StateRenders(isShow);
		}

		FXEngineJetFlare[] fxEngineJetFlare = transform.GetComponentsInChildren<FXEngineJetFlare>();

		foreach (FXEngineJetFlare jetFlare in fxEngineJetFlare)
		{
			jetFlare.StateRenders(isShow);
		}

		foreach (Weapon weapon in weapons)
		{
			if (weapon == null)
				continue;
			foreach (MeshRenderer meshRenderer in weapon.GetMeshRenderers())
			{
				meshRenderer.enabled = isShow;
			}
		}		
	}

	/// <summary>
	/// Returns the first SightingSystem in list order, or null when there is none.
	/// </summary>
	public SightingSystem GetSightingSystem()
	{
		foreach (Subsystem subsystem in subsystems)
		{
			if (subsystem is SightingSystem)
				return (SightingSystem)subsystem;
		}
		return null;
	}

	public Radar GetRadar()
	{
		foreach (Subsystem subsystem in subsystems)
		{
			// The is-check also matches subclasses of Radar, unlike the exact type test in
			// ResetTarget.
			if (subsystem is Radar)
				return (Radar)subsystem;
		}
		return null;
	}

	/// <summary>
	/// Fires every weapon in the given group; an unknown group does nothing.
	/// </summary>
	public void ActivateWeapon(int fireGroup)
	{
		for (int i = 0; i < weapons.Count; i++)
		{
			if (weapons[i] == null)
				continue;
			if (weapons[i].fireGroup == fireGroup)
				weapons[i].ActivateWeapon();
		}
	}

	/// <summary>
	/// True as soon as any weapon in the group is ready; false when the group is empty or none is
	/// ready.
	/// </summary>
	public bool WeaponIsReady(int fireGroup)
	{
		bool result = false;

		for (int i = 0; i < weapons.Count; i++)
		{
			if (weapons[i] == null)
				continue;
			if (weapons[i].fireGroup == fireGroup
				&& weapons[i].IsReady())
			{
				result = true;
				break;
			}
		}
		return result;
	}

	public bool CheckWeaponOnTarget()
	{
		bool isOnTarget = false;

		for (int i = 0; i < weapons.Count; i++)
		{
			if (weapons[i] == null)
				continue;
			// Weapons flagged DontCalculatePredictive never count toward being on target.
			if (weapons[i].DontCalculatePredictive)
				continue;
			
			if (weapons[i].GetTargetIsUnderCrosshair())
				{
					isOnTarget = true;
					break;
				}
		}
		
		return isOnTarget;
	}

	public bool IsWeaponOnTargets()
	{
		return isWeaponOnTarget;
	}

	/// <summary>
	/// inputTarget must not be null: its name is read for the log before anything changes.
	/// </summary>
	public void SetTarget(SpaceShip inputTarget)
	{
		Debug.LogFormat("{0} {1} - {2}: set target to {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputTarget.name);

		currentTarget = inputTarget;   

		if (SetTargetEvent != null)
		{
			SetTargetEvent(currentTarget);
		}
	}

	public void UnsetTarget(SpaceShip inputTarget)
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null. In that
		// case, or with a null target, only the event fires and currentTarget keeps its value.
		if (this == null
			|| inputTarget == null)
		{
			if (UnsetTargetEvent != null)
			{
				UnsetTargetEvent(inputTarget);
			}
		}
		else
		{
			Debug.LogFormat("{0} {1} - {2}: unset target {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputTarget.name);
			currentTarget = null;

			if (UnsetTargetEvent != null)
			{
				UnsetTargetEvent(inputTarget);
			}
		}
	}

	/// <summary>
	/// Resets only subsystems whose exact type is Radar and leaves currentTarget unchanged.
	/// </summary>
	public void ResetTarget()
	{
		foreach (Subsystem subsystem in subsystems)
		{
			if (subsystem == null)
				continue;

			if (subsystem.GetType() == typeof(Radar))
				((Radar)subsystem).ResetTarget();
		}
	}

	/// <summary>
	/// Sums currentChargeCount over non-null weapons and is 0 when there are none.
	/// </summary>
	public int GetCurrentChargeCount()
	{
		int _currentWeaponCharge = 0;
		foreach (Weapon weapon in weapons)
		{
			if (weapon == null)
				continue;
			_currentWeaponCharge += weapon.currentChargeCount;
		}
		return _currentWeaponCharge;
	}

	new public void Update()
	{
		// Ship properties are recalculated before the on-target check.
		CalculateShipProperties();

		isWeaponOnTarget = CheckWeaponOnTarget();

		// Audio components added after this first pass stay enabled, because the latch stops later
		// passes.
		if (networkBehaviour != null
			&& networkBehaviour.isLocalPlayer == false
			&& m_audioIsDisabled == false)
		{
			AudioSource[] audioSources = GetComponentsInChildren<AudioSource>();

			foreach (AudioSource audioSource in audioSources)
			{
				audioSource.enabled = false;
			}

			SFXPlayer[] sfxPlayer = GetComponentsInChildren<SFXPlayer>();

			foreach (SFXPlayer sfx in sfxPlayer)
			{
				sfx.enabled = false;
			}

			m_audioIsDisabled = true;
		}
	}

	/// <summary>
	/// Values are scaled for display. A shieldDamageFactor of 0.8 shows as 20% resist, a
	/// forsageFuel of 50 shows as 500KG, and an onBoardFireResist of 0.05 shows as 5%.
	/// </summary>
	public string ToSpecificationString()
	{
		StringBuilder sb = new StringBuilder();
		
		sb.AppendLine(string.Format("{0}", I2.Loc.LocalizationManager.GetTermTranslation("hull").ToUpper()));
		sb.AppendLine(string.Format("{0}: {1}MJ",
			I2.Loc.LocalizationManager.GetTermTranslation("shield_capacity"),
			shieldCapacity));
		sb.AppendLine(string.Format("{0}: {1}%",
			I2.Loc.LocalizationManager.GetTermTranslation("shield_resist") ,
			(1 - shieldDamageFactor) * 100));
		sb.AppendLine(string.Format("{0}: {1}MJ/SEC",
			I2.Loc.LocalizationManager.GetTermTranslation("shield_recovery"),
			shieldRecoveryValue));
		sb.AppendLine(string.Format("{0}: {1}HP",
			I2.Loc.LocalizationManager.GetTermTranslation("armor"),
			hullArmor));
		sb.AppendLine(string.Format("{0}: {1}%",
			I2.Loc.LocalizationManager.GetTermTranslation("armor_resist"),
			(1 - hullArmorDamageFactor) * 100));
		sb.AppendLine(string.Format("{0}: {1}KG",
			I2.Loc.LocalizationManager.GetTermTranslation("fuel_tank_capacity"),
			forsageFuel * 10f));
		sb.AppendLine(string.Format("{0}: {1}KG",
			I2.Loc.LocalizationManager.GetTermTranslation("forsage_fuel_consumption"),
			fuelConsumption * 10));
		sb.AppendLine(string.Format("{0}: {1}KG/SEC",
			I2.Loc.LocalizationManager.GetTermTranslation("fuel_regeneration"),
			fuelRegeneration * 10));
		sb.AppendLine(string.Format("{0}: {1}%",
			I2.Loc.LocalizationManager.GetTermTranslation("probably_fire"),
			onBoardFireResist * 100));

		return sb.ToString();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Unsubscribing stops the camera from calling OnChangeViewMode on a destroyed ship.
		if (currentCameraController != null)
			currentCameraController.OnViewModeChangeEvent -= OnChangeViewMode;
	}

	/// <summary>
	/// Repeats the camera setup from OnStartLocalPlayer's fade callback, without the fade.
	/// </summary>
	private void InitializeLocalPlayer()
	{
		GameObject cameraController = ResourceLoader.Instance.Load("player/player-camera", false);
		currentCameraController = Instantiate(cameraController).transform.GetChild(0).GetComponent<PlayerCameraController>();
		currentCameraController.transform.position = startPosition;
		currentCameraController.transform.rotation = startRotation;
		currentCameraController.gameObject.SetActive(true);

		currentCameraController.OnViewModeChangeEvent += OnChangeViewMode;
		currentCameraController.Init(this);
		currentCameraController.hudMarkers.Init();

		OnChangeViewMode(currentCameraController.GetCurrentViewMode());

		if (OnLocalPlayerSpawn != null)
		{
			OnLocalPlayerSpawn(this);
		}
	}
}
