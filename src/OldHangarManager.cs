/*
 * Keeps one hangar controller per client that rebuilds the hangar view whenever the user's
 * selected ship set changes. The first instance to wake claims the static Instance and subscribes
 * to the UserManager selection events, and only that same instance unsubscribes when destroyed. A
 * selection change removes the displayed ship and then runs LoadCurrentShipSet, which raises
 * HangarInitEvent and, if the current set names a real ship, raises HangarProcessStartEvent.
 * Weapon slot changes on the displayed ship go through ResourceBuildManager, so currentShip must
 * be set before they are called.
 */
using System;
using UnityEngine;
using I2.Loc;

public class OldHangarManager : MonoBehaviour {

    public static OldHangarManager Instance { get; private set; }
    public static event Action HangarProcessStartEvent;
    public static event Action HangarInitEvent;

    public Transform ShipMountingPoint;

    #region Mono Behaviour Methods

    public void Awake() {

        // Only the first instance subscribes, so a duplicate hangar in the scene neither claims
        // Instance nor reacts to selection events.
        if (Instance == null) {
            Instance = this;
            // Both events go to the same handler, so selecting a set and editing sets both trigger
            // a full remove-and-reload.
            UserManager.SelectShipSetEvent += OnShipSelected;
            UserManager.ShipSetsChangeEvent += OnShipSelected;
        }
    }

    public void OnDestroy() {

        // A duplicate that never claimed Instance skips this block, so destroying it leaves the
        // live instance's subscriptions in place.
        if (Instance == this) {

            Instance = null;
            UserManager.SelectShipSetEvent -= OnShipSelected;
            UserManager.ShipSetsChangeEvent -= OnShipSelected;
        }
    }

    public void Start() {
        
        // A server build never shows a hangar, so the first load is skipped there. Event-driven
        // reloads still run if a selection event fires.
        if (ApplicationManager.Instance.isServer) {
            return;
        }

        Init();
    }

    #endregion

    public void Init() {
        LoadCurrentShipSet();
    }
    
    public void LoadCurrentShipSet() {

        // Listeners hear HangarInitEvent before any checks, even when the method then returns
        // without loading a ship.
        if (HangarInitEvent != null) {
            HangarInitEvent();
        }

        HttpShipset shipSet = UserManager.Instance.GetCurrentShipSet();
        if (shipSet == null) {
            Debug.LogFormat("{0} {1} - {2}: current shipSet is null", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
            return;
        } else if (BackendManager.GetShip(shipSet.shipId).name == "empty-ship") {
            return;
        }

        Debug.LogFormat("{0} {1} - {2}: load user ship to hangar, ship name - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, shipSet.name);

        if (HangarProcessStartEvent != null) {
            HangarProcessStartEvent();
        }
    }

    public void RemoveCurrentShip() {

        // Removing twice is harmless: the second call only logs and returns.
        if (currentShip == null) {
            Debug.LogFormat("{0} {1} - {2}: current ship is null, can't remove it", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
            return;
        }
        
        Debug.LogFormat("{0} {1} - {2}: remove current ship from hangar, ship name - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, currentShip.name);

        Destroy(currentShip.gameObject);
        // Clearing the field lets later calls see that the hangar is empty.
        currentShip = null;
    }

    public void UpdateShipInContainer() {
        Debug.LogFormat("{0} {1} - {2}: update ship in hangar slot", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

        // These calls go through the static Instance, not this, so a non-registered copy still
        // updates the registered hangar.
        Instance.RemoveCurrentShip();
        Instance.LoadCurrentShipSet();
    }

    public void SetWeaponToSlot(Weapon weapon, int slotId) {
        ResourceBuildManager.Instance.ConnectWeapon(currentShip, weapon, slotId);
    }

    public void RemoveWeaponFromSlot(int slotId) {
        ResourceBuildManager.Instance.DisconnectWeapon(currentShip, slotId);
    }

    public void RemoveAllWeaponsFromShip() {

        // Requires currentShip to be set, because its name and weaponSlots are read here.
        Debug.LogFormat("{0} {1} - {2}: remove all weapons from current ship, name - {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, currentShip.name);

        // Slots beyond the ship's mounting points and slots that are already empty are ignored by
        // DisconnectWeapon, so looping over every weaponSlots index is harmless.
        for (int i = 0; i < currentShip.weaponSlots; ++i) {
            RemoveWeaponFromSlot(i);
        }
    }

    public void OnShipSelected(string shipId) {
        UpdateShipInContainer();
    }

    public void OnShipSetChange(int moduleSlotId, string shipSetId, UIModulesWindow.WindowType wType) {
        // Changes to any set other than the user's current one leave the hangar as it is.
        if (shipSetId != UserManager.Instance.userInfo.currentShipSetId) {
            return;
        }

        UpdateShipInContainer();
    }

    /// <summary>
    /// Cleared by RemoveCurrentShip and read by the weapon slot methods; this class never assigns
    /// it.
    /// </summary>
    public SpaceShipFighter currentShip;
}
