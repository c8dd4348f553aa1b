/*
 * Holds a per-instance hangar ship preview. It builds a ship set under its own mounting point,
 * swaps modules by slot, and reports back to the main menu UI and a caller-supplied callback. It
 * keeps no hashes, so every call rebuilds, and it raises no build event. After a ship load the
 * menu is told through UIMainMenuController; after a module change only the callback runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HangarShipManager.
/// </summary>
public class HangarShipManager: MonoBehaviour
{
	public SpaceShipFighter loadedShip { get; private set; }
	public HttpShipset loadedHttpShip { get; private set; }
	
	public Transform shipMountingPoint;

	/// <summary>
	/// callback is invoked without a null check on both paths, so callers must pass one.
	/// </summary>
	public void LoadShip(HttpShipset shipSet, Action callback)
	{
		// A set whose ship is the empty-ship placeholder builds nothing and keeps any loaded ship.
		// The menu is refreshed with the user's current set rather than the one passed, and the
		// callback runs at once.
		if(BackendManager.GetShip(shipSet.shipId).name == "empty-ship")
		{
			UIMainMenuController.Instance.OnShipUpdate(UserManager.Instance.GetCurrentShipSet());
			callback();
			return;
		}
		// The previous ship is removed before building, so only one preview sits under the
		// mounting point.
		RemoveShip();
		loadedShip = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(shipSet,
			ResourceBuildManager.BuildType.dummy);
		loadedHttpShip = shipSet;
		loadedShip.transform.parent = shipMountingPoint;
		loadedShip.transform.localPosition = Vector3.zero;
		loadedShip.transform.rotation = Quaternion.identity;
		loadedShip.gameObject.SetActive(true);
		loadedShip.HangarModulesInit();
		
		// The menu update and callback are delayed one second through Corousync.Wait. The ship is
		// already built and active when the wait starts.
		Corousync.Wait(1f, ()=>
		{
			 UIMainMenuController.Instance.OnShipUpdate(shipSet);
			 callback();
		});

		
	}

	public void RemoveShip()
	{
		if(loadedShip == null)
		{
			return;
		}
		GameObject.Destroy(loadedShip.gameObject);
		loadedHttpShip = null;
		loadedShip = null;
	}

	public void ResetShip(Action callback)
	{
		// Removing first matters when the current set is empty-ship, because LoadShip then returns
		// without removing the old ship.
		RemoveShip();
		LoadShip(UserManager.Instance.GetCurrentShipSet(), callback);
	}

	public void SetModuleToSlot(HttpModule moduleInfo, int slotId, Action callback)
	{
		// There is no null or isWeapon check here: any module whose type name matches is built and
		// connected to loadedShip. The callback is optional.
		switch(BackendManager.GetModuleType(moduleInfo.moduleTypeId).name)
		{
			case "projectile":
			case "launcher":
				Weapon weapon = ResourceBuildManager.Instance.BuildGun(moduleInfo,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectWeapon(loadedShip, weapon, slotId);
				break;
			case "radar":
				Radar radar = ResourceBuildManager.Instance.BuildRadar(moduleInfo,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, radar, slotId);
				break;

			case "sightingSystem":
				SightingSystem sightingSystem = ResourceBuildManager.Instance.BuildSightingSystem(moduleInfo,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, sightingSystem, slotId);
				break;
			case "afterburnerinjector":
				AfterburnerInjector afterburnerInjector = ResourceBuildManager.Instance.BuildAfterburnerInjector(moduleInfo,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, afterburnerInjector, slotId);
				break;
			case "engineinjector":
				EngineInjector engineInjector = ResourceBuildManager.Instance.BuildEngineInjector(moduleInfo,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, engineInjector, slotId);
				break;
			case "hulloptimization":
				HullOptimization hullOptimization = ResourceBuildManager.Instance.BuildHullOptimization(moduleInfo,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, hullOptimization, slotId);
				break;
			case "thrustersinjector":
				ThrustersInjector thrustersInjector = ResourceBuildManager.Instance.BuildThrustersInjector(moduleInfo,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, thrustersInjector, slotId);
				break;
			case "shieldextender":
				ShieldExtender shieldExtender = ResourceBuildManager.Instance.BuildShieldExtender(moduleInfo,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, shieldExtender, slotId);
				break;
			case "shieldrecharger":
				ShieldRecharger shieldRecharger = ResourceBuildManager.Instance.BuildShieldRecharger(moduleInfo,
					ResourceBuildManager.BuildType.dummy);
				ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, shieldRecharger, slotId);
				break;
		}
		if(callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Detaches by type name only. The module is not compared with what sits in the slot, and no
	/// callback or event follows.
	/// </summary>
	public void RemoveModuleFromSlot(HttpModule moduleInfo, int slotId)
	{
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
	}

	/// <summary>
	/// Detach then attach, so the slot ends with a freshly built copy. The callback runs after the
	/// attach.
	/// </summary>
	public void ResetModule(HttpModule module, int slotId, Action callback)
	{
		RemoveModuleFromSlot(module, slotId);
		SetModuleToSlot(module, slotId, callback);
	}
}
