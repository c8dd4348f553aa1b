/*
 * Turns backend ship-set records into instantiated ship objects and attaches or detaches their
 * weapons and subsystems. BuildFullConstructionSpaceShipFighter builds the hull through
 * BuildSpaceShipFighter, then walks the set's weapon and subsystem id arrays, builds each
 * recognised module from its prefab and backend detail record, and mounts it with ConnectWeapon or
 * ConnectSubsystem. A BuildType passed all the way down decides how modules are configured: dummy
 * builds disable the module behaviour (and, for guns, VFX and animation), while network and ai
 * builds leave it running. Connect and disconnect keep the ship's mass equal to hull mass plus the
 * mass of every mounted module.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceBuildManager : MonoBehaviour {

    public static ResourceBuildManager Instance { get; private set; }

    /// <summary>
    /// Only dummy changes behaviour in the module builders. network and ai take the same default
    /// path, and their values matter only to SetObjectType.
    /// </summary>
    public enum BuildType {
        dummy,
        network,
        ai
    }

    public void Awake() {
        if (Instance == null) {
            Instance = this;
        }
    }

    public void OnDestroy() {

        if (Instance == this) {
            Instance = null;
        }
    }

    #region build process

    /// <summary>
    /// Polled by DeployBuildsCounterCallback; that coroutine waits while the count is above zero.
    /// </summary>
    private int buildsCount = 0;

    public SpaceShipFighter BuildFullConstructionSpaceShipFighter(HttpShipset shipSetInfo, BuildType buildType) {

        // The hull comes first because every module below is parented to its mounting points and
        // adds to its mass.
        SpaceShipFighter spaceShipFighter = BuildSpaceShipFighter(shipSetInfo.shipId, buildType);

        for (int i = 0; i < shipSetInfo.weapons.Length; i++) {

            // A null placeholder goes in before any skip, so list index i always matches set slot
            // i, and ConnectWeapon can assign ship.weapons[i]. Example: a set with ["", "gun-a"]
            // gives weapons = [null, gun].
            spaceShipFighter.weapons.Add(null);

            // Null, empty and "empty-weapon" ids leave the slot's placeholder null without a
            // backend lookup.
            if (string.IsNullOrEmpty(shipSetInfo.weapons[i]) ||
            shipSetInfo.weapons[i] == "empty-weapon") {
                continue;
            } else if (BackendManager.GetModule(shipSetInfo.weapons[i]).name == "empty-weapon") {
                continue;
            }

            HttpModule gunInfo = BackendManager.GetModule(shipSetInfo.weapons[i]);

            // Only the "projectile" type builds a gun. Any other type leaves the slot null, and no
            // error is raised.
            switch (BackendManager.GetModuleType(gunInfo.moduleTypeId).name) {

                case "projectile":
                    Gun module = BuildGun(gunInfo, buildType);
                    ConnectWeapon(spaceShipFighter, module, i);
                    break;
            }
        }

        for (int i = 0; i < shipSetInfo.subsystems.Length; i++) {

            // Same placeholder rule as weapons, so subsystems[i] exists when ConnectSubsystem
            // writes to it.
            spaceShipFighter.subsystems.Add(null);

            if (string.IsNullOrEmpty(shipSetInfo.subsystems[i]) ||
            shipSetInfo.subsystems[i] == "empty-weapon") {
                continue;
            } else if (BackendManager.GetModule(shipSetInfo.subsystems[i]).name == "empty-subsystem") {
                continue;
            }

            HttpModule subsystemInfo = BackendManager.GetModule(shipSetInfo.subsystems[i]);

            // Each case builds its module type and mounts it at index i. Unknown type names leave
            // the placeholder null.
            switch (BackendManager.GetModuleType(subsystemInfo.moduleTypeId).name) {

                case "radar": {
                    Radar module = BuildRadar(subsystemInfo, buildType);
                    ConnectSubsystem(spaceShipFighter, module, i);
                    break;
                }
                    
                case "sightingSystem":
                    SightingSystem sightingSystem = BuildSightingSystem(subsystemInfo, buildType);
                    ConnectSubsystem(spaceShipFighter, sightingSystem, i);
                    break;
                    
                case "afterburnerinjector": {
                    AfterburnerInjector module = BuildAfterburnerInjector(subsystemInfo, buildType);
                    ConnectSubsystem(spaceShipFighter, module, i);
                    break;
                }

                case "engineinjector": {
                    EngineInjector module = BuildEngineInjector(subsystemInfo, buildType);
                    ConnectSubsystem(spaceShipFighter, module, i);
                    break;
                }

                case "hulloptimization": {
                    HullOptimization module = BuildHullOptimization(subsystemInfo, buildType);
                    ConnectSubsystem(spaceShipFighter, module, i);
                    break;
                }

                case "thrustersinjector": {
                    ThrustersInjector module = BuildThrustersInjector(subsystemInfo, buildType);
                    ConnectSubsystem(spaceShipFighter, module, i);
                    break;
                }

                case "shieldextender": {
                    ShieldExtender module = BuildShieldExtender(subsystemInfo, buildType);
                    ConnectSubsystem(spaceShipFighter, module, i);
                    break;
                }

                case "shieldrecharger": {
                    ShieldRecharger module = BuildShieldRecharger(subsystemInfo, buildType);
                    ConnectSubsystem(spaceShipFighter, module, i);
                    break;
                }
            }
        }

        return spaceShipFighter;
    }

    /// <summary>
    /// Loads the ship record, then its fighter and physical-model records through the ids it holds.
    /// It instantiates the prefab at the record's path and applies the fighter settings before the
    /// physical-model settings. The prefab must have a SpaceShipFighter component.
    /// </summary>
    public SpaceShipFighter BuildSpaceShipFighter(string shipId, BuildType buildType) {

        HttpShip shipInfo = BackendManager.GetShip(shipId);
        HttpShipFighter shipFighterInfo = BackendManager.GetShipFighter(shipInfo.shipFighterId);
        HttpShipPhysicalBasedModel physicalModelInfo = BackendManager.GetShipPhysicalBasedModel(shipInfo.shipPhysicalBasedModelId);

        GameObject spaceShipFighterPrefab = ResourceLoader.Instance.Load(shipInfo.pathToPrefab);

        SpaceShipFighter spaceShipFighter = Instantiate(spaceShipFighterPrefab).GetComponent<SpaceShipFighter>();
        // The build type is set before configuration, so both Configure calls see the final object
        // type.
        spaceShipFighter.SetObjectType(buildType);

        shipFighterInfo.ConfigureSpaceShipFighter(spaceShipFighter);
        physicalModelInfo.ConfigureSpaceShipFighter(spaceShipFighter);

        return spaceShipFighter;
    }

    /// <summary>
    /// Depth-first, pre-order search: each child is tested before its own subtree, and siblings are
    /// tried in transform order. Example: for A with children B(C) and D, searching "D" visits B,
    /// then C, then D. Returns null if no descendant matches; the owner itself is not tested.
    /// </summary>
    Transform FindChildRecursive(Transform owner, string childName) {

        foreach (Transform child in owner.transform)  {

            if (child.name == childName) {
                return child;
            }

            Transform found = FindChildRecursive(child, childName);
            if (found != null) {
                return found;
            }
        }

        return null;
    }

    public Gun BuildGun(HttpModule moduleInfo, BuildType buildType) {

        HttpProjectile gunInfo = BackendManager.GetProjectile(moduleInfo.moduleDetailId);

        GameObject gunPrefab = ResourceLoader.Instance.Load(moduleInfo.pathToPrefab);

        Gun gun = Instantiate(gunPrefab).GetComponent<Gun>();
        // The gun stays inactive until ConnectWeapon mounts it. A gun that is never mounted stays
        // hidden.
        gun.gameObject.SetActive(false);


        switch (buildType) {

            case BuildType.dummy: {
                Weapon w = gun.GetComponent<Weapon>();
                // Dummy guns need a descendant named "VFXs"; without one, the SetActive call on
                // the next line throws.
                Transform VFXContainer = FindChildRecursive(w.transform, "VFXs");
                VFXContainer.gameObject.SetActive(false);

                gunInfo.ConfigureProjectile(gun);

                Debug.LogFormat("{0} {1} - {2}: building Gun successfully ended, name - {3}, buildType - {4}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, moduleInfo.name, buildType);

                // Requires an FXWeaponAnimationHandler on the gun; disabling it stops weapon
                // effects animating on display-only builds.
                gun.GetComponent<FXWeaponAnimationHandler>().enabled = false;
                break;
            }

            default: {
                    gunInfo.ConfigureProjectile(gun);

                    Debug.LogFormat("{0} {1} - {2}: building Gun successfully ended, name - {3}, buildType - {4}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, moduleInfo.name, buildType);
                    break;
            }
        }

        return gun;
    }
    
    public Radar BuildRadar(HttpModule moduleInfo, BuildType buildType) {

        GameObject radarPrefab = ResourceLoader.Instance.Load(moduleInfo.pathToPrefab);
        Radar radar = Instantiate(radarPrefab).GetComponent<Radar>();

        // Both branches apply the same backend radar config. A dummy radar is also disabled so it
        // does not run its behaviour.
        switch (buildType) {

            case BuildType.dummy: {
                HttpRadar radarInfo = BackendManager.GetRadar(moduleInfo.moduleDetailId);
                radarInfo.ConfigureRadar(radar);

                radar.enabled = false;
                break;
            }

            default: {
                HttpRadar radarInfo = BackendManager.GetRadar(moduleInfo.moduleDetailId);
                radarInfo.ConfigureRadar(radar);
                break;
            }
        }

        return radar;
    }

    public SightingSystem BuildSightingSystem(HttpModule moduleInfo, BuildType buildType) {

        GameObject sightingSystemPrefab = ResourceLoader.Instance.Load(moduleInfo.pathToPrefab);
        SightingSystem sightingSystem = Instantiate(sightingSystemPrefab).GetComponent<SightingSystem>();

        // Same pattern as the radar: configure from the backend detail record, then disable only
        // for dummy builds.
        switch (buildType) {

            case BuildType.dummy: {
                HttpSightingSystem sightingSystemInfo = BackendManager.GetSightingSystem(moduleInfo.moduleDetailId);
                sightingSystemInfo.Configure(sightingSystem);

                sightingSystem.enabled = false;
                break;
            }

            default: {
                HttpSightingSystem sightingSystemInfo = BackendManager.GetSightingSystem(moduleInfo.moduleDetailId);
                sightingSystemInfo.Configure(sightingSystem);
                break;
            }
        }

        return sightingSystem;
    }

    public AfterburnerInjector BuildAfterburnerInjector(HttpModule moduleInfo, BuildType buildType) {

        GameObject afterburnerInjectorPrefab = ResourceLoader.Instance.Load(moduleInfo.pathToPrefab);
        AfterburnerInjector afterburnerInjector = Instantiate(afterburnerInjectorPrefab).GetComponent<AfterburnerInjector>();

        // Configuration happens before the build-type switch, so dummy and live injectors carry
        // identical data. Only the enabled flag differs.
        HttpAfterburnerInjector afterburnerInjectorInfo = BackendManager.GetAfterburnerInjector(moduleInfo.moduleDetailId);
        afterburnerInjectorInfo.Configure(afterburnerInjector);

        // The switch has no default branch, so network and ai builds keep the component enabled.
        switch (buildType) {

            case BuildType.dummy: {
                afterburnerInjector.enabled = false;
                break;
            }
        }

        return afterburnerInjector;
    }

    public EngineInjector BuildEngineInjector(HttpModule moduleInfo, BuildType buildType) {

        GameObject engineInjectorPrefab = ResourceLoader.Instance.Load(moduleInfo.pathToPrefab);
        EngineInjector engineInjector = Instantiate(engineInjectorPrefab).GetComponent<EngineInjector>();

        HttpEngineInjector engineInjectorInfo = BackendManager.GetEngineInjector(moduleInfo.moduleDetailId);
        engineInjectorInfo.Configure(engineInjector);

        switch (buildType) {

            case BuildType.dummy: {
                engineInjector.enabled = false;
                break;
            }
        }

        return engineInjector;
    }

    public HullOptimization BuildHullOptimization(HttpModule moduleInfo, BuildType buildType) {

        GameObject hullOptimizationPrefab = ResourceLoader.Instance.Load(moduleInfo.pathToPrefab);
        HullOptimization hullOptimization = Instantiate(hullOptimizationPrefab).GetComponent<HullOptimization>();

        // Same configure-then-disable-for-dummy pattern as the other subsystem builders.
        HttpHullOptimization hullOptimizationInfo = BackendManager.GetHullOptimization(moduleInfo.moduleDetailId);
        hullOptimizationInfo.Configure(hullOptimization);

        switch (buildType) {

            case BuildType.dummy: {
                hullOptimization.enabled = false;
                break;
            }
        }

        return hullOptimization;
    }

    public ThrustersInjector BuildThrustersInjector(HttpModule moduleInfo, BuildType buildType) {

        GameObject thrustersInjectorPrefab = ResourceLoader.Instance.Load(moduleInfo.pathToPrefab);
        ThrustersInjector thrustersInjector = Instantiate(thrustersInjectorPrefab).GetComponent<ThrustersInjector>();

        HttpThrustersInjector thrustersInjectorInfo = BackendManager.GetThrustersInjector(moduleInfo.moduleDetailId);
        thrustersInjectorInfo.Configure(thrustersInjector);

        switch (buildType) {

            case BuildType.dummy: {
                thrustersInjector.enabled = false;
                break;
            }
        }

        return thrustersInjector;
    }

    public ShieldExtender BuildShieldExtender(HttpModule moduleInfo, BuildType buildType) {

        GameObject shieldExtenderPrefab = ResourceLoader.Instance.Load(moduleInfo.pathToPrefab);
        ShieldExtender shieldExtender = Instantiate(shieldExtenderPrefab).GetComponent<ShieldExtender>();

        // Same configure-then-disable-for-dummy pattern as the other subsystem builders.
        HttpShieldExtender shieldExtenderInfo = BackendManager.GetShieldExtender(moduleInfo.moduleDetailId);
        shieldExtenderInfo.Configure(shieldExtender);

        switch (buildType) {

            case BuildType.dummy: {
                shieldExtender.enabled = false;
                break;
            }
        }

        return shieldExtender;
    }

    public ShieldRecharger BuildShieldRecharger(HttpModule moduleInfo, BuildType buildType) {

        GameObject shieldRechargerPrefab = ResourceLoader.Instance.Load(moduleInfo.pathToPrefab);
        ShieldRecharger shieldRecharger = Instantiate(shieldRechargerPrefab).GetComponent<ShieldRecharger>();

        HttpShieldRecharger shieldRechargerInfo = BackendManager.GetShieldRecharger(moduleInfo.moduleDetailId);
        shieldRechargerInfo.Configure(shieldRecharger);

        switch (buildType) {

            case BuildType.dummy: {
                shieldRecharger.enabled = false;
                break;
            }
        }
        
        return shieldRecharger;
    }

    /// <summary>
    /// Parents the weapon to the slot's mounting point, resets its local transform, shows it,
    /// records it in ship.weapons and adds its mass. ship.weapons must already have an entry at
    /// weaponSlotId.
    /// </summary>
    public void ConnectWeapon(SpaceShipFighter ship, Weapon weapon, int weaponSlotId) {

        // Out-of-range slots are ignored. Example: with 3 mounting points, slot 3 gives 3 > 2 and
        // the method returns, so the weapon stays unparented and, from BuildGun, inactive.
        if (weaponSlotId > ship.weaponMountingPoints.Length - 1) {
            return;
        }

        // A slot with no mounting point is also skipped: no parenting, no mass change, and the
        // weapon stays where it was.
        if (ship.weaponMountingPoints[weaponSlotId] != null) {

            weapon.transform.SetParent(ship.weaponMountingPoints[weaponSlotId]);
            weapon.transform.localPosition = Vector3.zero;
            weapon.transform.localRotation = Quaternion.identity;
            // Resetting local scale to 1 makes the weapon take the mounting point's scale,
            // whatever scale the prefab root had.
            weapon.transform.localScale = new Vector3(1, 1, 1);
            weapon.gameObject.SetActive(true);

            ship.weapons[weaponSlotId] = weapon;
            ship.mass += weapon.mass;
        }
    }

    public void DisconnectWeapon(SpaceShipFighter ship, int weaponSlotId) {

        if (weaponSlotId > ship.weaponMountingPoints.Length - 1) {
            return;
        } else if (ship.weapons[weaponSlotId] == null) {
            return;
        }

        // Mass is subtracted before Destroy, while the weapon reference is still read.
        ship.mass -= ship.weapons[weaponSlotId].mass;
        Destroy(ship.weapons[weaponSlotId].gameObject);
        // The slot keeps a null entry rather than being removed, so later indices keep matching
        // their slots.
        ship.weapons[weaponSlotId] = null;
    }

    /// <summary>
    /// Every subsystem goes to the single subsystemsMountingPoint; the slot id only chooses the
    /// list index. There is no range check, so the index must already exist in ship.subsystems.
    /// </summary>
    public void ConnectSubsystem(SpaceShipFighter ship, Subsystem subsystem, int subsystemSlotId) {

        subsystem.transform.SetParent(ship.subsystemsMountingPoint);
        subsystem.transform.localPosition = Vector3.zero;
        subsystem.transform.localRotation = Quaternion.identity;
        subsystem.transform.localScale = new Vector3(1, 1, 1);
        subsystem.gameObject.SetActive(true);

        ship.subsystems[subsystemSlotId] = subsystem;
        ship.mass += subsystem.mass;
    }

    public void DisconnectSubsystem(SpaceShipFighter ship, int subsystemSlotId) {

        // An empty slot returns early, so the mass is not changed twice.
        if (ship.subsystems[subsystemSlotId] == null) {
            return;
        }

        ship.mass -= ship.subsystems[subsystemSlotId].mass;
        Destroy(ship.subsystems[subsystemSlotId].gameObject);
        ship.subsystems[subsystemSlotId] = null;
    }

    /// <summary>
    /// Must be started as a coroutine. It waits one frame per loop while buildsCount is positive,
    /// then passes result to callback if a callback was given.
    /// </summary>
    private IEnumerator DeployBuildsCounterCallback(Action<SpaceShipFighter> callback, SpaceShipFighter result) {

        while(buildsCount > 0) {
            yield return null;
        }

        if (callback != null) {
            callback(result);
        }
    }

    #endregion
}
