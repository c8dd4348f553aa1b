/*
 * Keeps one static preview of the player's ship in the hangar. It builds a ship from an
 * HttpShipset under the scene's mounting point, swaps it when a different set is requested, and
 * attaches or detaches modules by slot. State lives in static fields, so callers never need an
 * instance, but building needs the instance registered in Awake for its mounting point. Hash
 * fields remember the last ship and module applied, so a repeat request with the same object is
 * skipped until a Reset*Hash call clears it. Every build, removal and module change raises
 * onShipBuildEvent with the current ship and set.
 */
using UnityEngine;
using System;

public class HangarShipBuilder: MonoBehaviour
{
	/// <summary>
	/// The first instance to wake. Static members that read shipMountingPoint go through it, so
	/// they need it registered and not yet cleared by OnDestroy.
	/// </summary>
	private static HangarShipBuilder m_instance;
	public static Transform getShipMountingPoint { get { return m_instance.shipMountingPoint; } }

	/// <summary>
	/// Raised after a ship is built or removed and after each module attach or detach. On removal
	/// both arguments are null.
	/// </summary>
	public static Action<SpaceShipFighter, HttpShipset> onShipBuildEvent;
	public Transform shipMountingPoint;

	public static SpaceShipFighter loadedShip { get; private set; }
	public static HttpShipset loadedHttpShip { get; private set; }

	/// <summary>
	/// Hash of the last ship or ship set passed to ChangeShip. The value 0 means nothing is
	/// remembered, so the next ChangeShip rebuilds unless the object itself hashes to 0.
	/// </summary>
	private static int m_shipHash = 0;

	public void Awake()
	{
		// Only the first instance registers; later ones leave the static reference alone.
		if(m_instance == null)
		{
			m_instance = this;
		}
	}

	public void OnDestroy()
	{
		// Only the registered instance clears the statics, so destroying an unregistered copy
		// leaves the loaded ship in place.
		if(m_instance == this)
		{
			m_instance = null;
			loadedShip = null;
			loadedHttpShip = null;
		}
	}

	public static void ResetShipHash()
	{
		m_shipHash = 0;
	}

	public static void ChangeShip(HttpShipset shipSet)
	{
		int hash = shipSet.GetHashCode();
		// The set overload skips only when a ship is loaded and the hash matches. If the ship was
		// removed in between, the same set is rebuilt.
		if(loadedShip != null && m_shipHash == hash)
		{
			return;
		}
		m_shipHash = hash;

		RemoveShip();
		LoadShip(shipSet);
	}

	private static int m_moduleHash = 0;

	public static void ResetModuleHash()
	{
		m_moduleHash = 0;
	}

	public static void ChangeShip(HttpShip ship)
	{
		int hash = ship.GetHashCode();
		// Unlike the set overload, this one skips on a hash match even when no ship is loaded. The
		// ship is wrapped in a new HttpShipset before building.
		if(m_shipHash == hash)
		{
			return;
		}
		m_shipHash = hash;

		RemoveShip();
		LoadShip(new HttpShipset(ship));
	}

	public static SpaceShipFighter GetCurrentShip()
	{
		return m_instance.GetShip();
	}

	public SpaceShipFighter GetShip()
	{
		return loadedShip;
	}

	public static void ResetShip()
	{
		ChangeShip(UserManager.Instance.GetCurrentShipSet());
	}

	/// <summary>
	/// Turns off the LODGroup on the object itself, not on its children, and only while
	/// Utilities.IsMainMenu is true. Null objects and objects without a LODGroup are ignored.
	/// </summary>
	private static void DisableLods(GameObject go) {
		if (go == null) {
			return;
		}
		if (Utilities.IsMainMenu()) {
			LODGroup lod = go.GetComponent<LODGroup>();
			if (lod != null) {
				lod.enabled = false;
			}
		}
	}

	public static void LoadShip(HttpShipset shipSet)
	{
		// Empty ids and the one fixed id build nothing. When reached through ChangeShip, the old
		// ship has already been removed and the hash updated, so the hangar stays empty.
		if(string.IsNullOrEmpty(shipSet.shipId) || shipSet.shipId == "57bd489b595141bc305cf5a7" )
		{
			return;
		}
		loadedShip = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(shipSet,
			ResourceBuildManager.BuildType.dummy);
		loadedHttpShip = shipSet;
		// Parenting, zero local position and identity world rotation place the ship on the
		// mounting point whatever pose the built object had.
		loadedShip.transform.SetParent(m_instance.shipMountingPoint);
		loadedShip.transform.localPosition = Vector3.zero;
		loadedShip.transform.rotation = Quaternion.identity;
		loadedShip.gameObject.SetActive(true);
		// HangarModulesInit runs after activation. DisableLods and the event come last so
		// listeners see the finished ship.
		loadedShip.HangarModulesInit();
		DisableLods(loadedShip.gameObject);
		onShipBuildEvent?.Invoke(loadedShip, loadedHttpShip);
	}

	public static void RemoveShip()
	{
		if(loadedShip == null)
		{
			return;
		}
		// Unity defers Destroy to the end of the frame, but the static references are cleared at
		// once, so listeners receive null for both arguments.
		GameObject.Destroy(loadedShip.gameObject);
		loadedHttpShip = null;
		loadedShip = null;

		onShipBuildEvent?.Invoke(loadedShip, loadedHttpShip);
	}

	public static void ChangeModule(HttpModule module, int slotId)
	{
		// Placeholder modules for empty slots are ignored and leave the stored module hash
		// unchanged.
		if(module == null || module.name == "empty-weapon" || module.name == "empty-subsystem")
		{
			return;
		}
		int hash = module.GetHashCode();
		// Repeats of the same object are skipped. The hash stays until ResetModuleHash or
		// RemoveModuleFromSlot with resetHash true, so applying the same module to another slot
		// right after is skipped too.
		if(m_moduleHash == hash)
		{
			return;
		}
		m_moduleHash = hash;

		// The old module in the slot is detached before the new one is built. Both calls return
		// early for modules whose isWeapon flag is false.
		RemoveModuleFromSlot(module, slotId);
		SetModuleToSlot(module, slotId);
	}

	public static void SetModuleToSlot(HttpModule module, int slotId)
	{
		// Only modules with isWeapon set reach the switch. The type name from BackendManager picks
		// the builder; an unlisted name builds nothing but still raises the event.
		if(!module.isWeapon)
		{
			return;
		}
		switch(BackendManager.GetModuleType(module.moduleTypeId).name)
		{
			case "projectile":
			case "launcher":
				Weapon weapon = ResourceBuildManager.Instance.BuildGun(module,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectWeapon(loadedShip, weapon, slotId);

				// Only weapons get DisableLods; subsystems keep their LOD groups.
				DisableLods(weapon.gameObject);

				break;
			case "radar":
				Radar radar = ResourceBuildManager.Instance.BuildRadar(module,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, radar, slotId);

				break;

			case "sightingSystem":
				SightingSystem sightingSystem = ResourceBuildManager.Instance.BuildSightingSystem(module,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, sightingSystem, slotId);

				break;
			case "afterburnerinjector":
				AfterburnerInjector afterburner_injector = ResourceBuildManager.Instance.BuildAfterburnerInjector(module,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, afterburner_injector, slotId);

				break;
			case "engineinjector":
				EngineInjector engine_injector = ResourceBuildManager.Instance.BuildEngineInjector(module,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, engine_injector, slotId);

				break;
			case "hulloptimization":
				HullOptimization hull_optimization = ResourceBuildManager.Instance.BuildHullOptimization(module,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, hull_optimization, slotId);

				break;
			case "thrustersinjector":
				ThrustersInjector thrusters_injector = ResourceBuildManager.Instance.BuildThrustersInjector(module,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, thrusters_injector, slotId);

				break;
			case "shieldextender":
				ShieldExtender shield_extender = ResourceBuildManager.Instance.BuildShieldExtender(module,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, shield_extender, slotId);

				break;
			case "shieldrecharger":
				ShieldRecharger shield_recharger = ResourceBuildManager.Instance.BuildShieldRecharger(module,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, shield_recharger, slotId);

				break;
		}

		onShipBuildEvent?.Invoke(loadedShip, loadedHttpShip);
	}

	public static void RemoveModuleFromSlot(HttpModule moduleInfo, int slotId)
	{
		RemoveModuleFromSlot(moduleInfo, slotId, false);
	}

	public static void RemoveModuleFromSlot(HttpModule moduleInfo, int slotId, bool resetHash)
	{
		// Null or non-isWeapon modules return before the hash is touched or any event fires.
		if(moduleInfo == null || !moduleInfo.isWeapon)
		{
			return;
		}

		if (resetHash) {
			m_moduleHash = 0;
		}

		// Weapon types detach through DisconnectWeapon and all listed subsystem types through
		// DisconnectSubsystem. An unlisted type name detaches nothing, though the event still
		// fires.
		switch(BackendManager.GetModuleType(moduleInfo.moduleTypeId).name)
		{
			case "projectile":
			case "launcher":
				ResourceBuildManager.Instance.DisconnectWeapon(loadedShip, slotId);
				break;
			case "radar":
			case "sightingSystem":
			case "afterburnerinjector":
			case "engineinjector":
			case "hulloptimization":
			case "thrustersinjector":
			case "shieldextender":
			case "shieldrecharger":
				ResourceBuildManager.Instance.DisconnectSubsystem(loadedShip, slotId);
				break;
		}

		onShipBuildEvent?.Invoke(loadedShip, loadedHttpShip);
	}
}
