/*
 * Drives the in-battle cockpit HUD for the player's ship held by PlayerInput.Instance. Init must
 * run first: it applies the saved brightness and colour preset, sets gauge maxima, clones one
 * weapon marker per weapon slot and subscribes those markers to the weapon's reload and shoot
 * events. Each frame Update copies shield, hull, throttle, fuel, speed, roll and per-weapon state
 * into the widgets and plays voice cues when a tracked flag turns on. When the ship is disabled,
 * the whole HUD root is destroyed, and OnDestroy unsubscribes the marker handlers added in Init.
 */
using System.Linq;
using UnityEngine;

using UnityEngine.UI;
using I2.Loc;

public class HUDController : MonoBehaviour {

    /// <summary>
    /// Fraction of the full value below which shield or hull counts as critical.
    /// </summary>
    public const float CRITICAL_STATE_FACTOR = 0.5f;
  
    /// <summary>
    /// Set only by the first Init call and cleared only by that same instance in OnDestroy.
    /// </summary>
    public static HUDController Instance { get; private set; }

    public CanvasGroup HUDCanvasGroup;

    public Camera hudCamera;

    public HUDCustomizeController customizeController;

    public HUDControlCursor controlCursor;

    public HUDAngleMarker shield;

    public HUDAngleMarker structure;

    public HUDAngleMarker accuracy;

    public HUDWarpEffect warp;

    public HUDRadialMarker fuel;

    public HUDThrottleButton throttle;

    public HUDWeaponMarker weaponMarkerReference;
    public HUDWeaponMarker weaponMissileMarkerReference;
    public HUDWeaponMarker weaponTurretMarkerReference;
    public RectTransform[] weaponMarkersPositions;

    /// <summary>
    /// Indexed like the ship's weapon list; slots stay null where the weapon is null.
    /// </summary>
    public HUDWeaponMarker[] weaponMarkers;

    public HUDCombatStatistics hudCombatStatistics;

    public HUDMessages hudMessages;
    
    public Transform shipOrientation;
    public Image weaponAim;
    public Animator weaponAnimAnimator;
    public Animator weaponMissilesButtonAnimator;
    public RectTransform consumbalesList;
    public Text speed;
    public Image fireImage;
    public Image fireMissilesImage;
    
    [SerializeField] private Sprite fireButtonSprite;
    [SerializeField] private Sprite fireAutoButtonSprite;

    public FXWarp fxWarp;
    
    /// <summary>
    /// Last-seen states, kept so each voice cue plays once when its state turns on rather than
    /// every frame.
    /// </summary>
    private bool fireRange = false;
    private bool targetScanning = false;
    private bool targetLocked = false;
    private bool shieldCritical = false;
    private bool structureCritical = false;

    private Radar radar;

    /// <summary>
    /// Fetched from the player's ship on first use and cached, so it follows the ship that existed
    /// at that time.
    /// </summary>
    private Radar Radar
    {
        get
        {
            if (radar == null)
            {
                radar = PlayerInput.Instance.spaceShip.GetRadar();
            }

            return radar;
        }
    }

    /// <summary>
    /// Must run after PlayerInput.Instance.spaceShip is set, because every step below reads that
    /// ship.
    /// </summary>
    public void Init() {

        if (Instance == null) {
            Instance = this;
        }
        // Saved HUD brightness, with 1 (fully opaque) when nothing is stored.
        HUDCanvasGroup.alpha = PlayerPrefs.GetFloat("hud-light-intensity", 1);

        if (!GameNetworking.Instance.selfServer)
        {
            // Chains two callback-taking steps: hiding the loading screen and fading the screen
            // in.
            Corousync.Waterfall(
                (callback) => { UIGlobalLoadingScreen.HideScreen(0.1f, callback); },
                (callback) => { UIGlobalScreenFade.FadeTo(0, 1, callback); }
            );
        }


        SpaceShipFighter spaceShipFighter = PlayerInput.Instance.spaceShip;

        SpaceShipHUDPreset hudPreset = spaceShipFighter.GetComponent<SpaceShipHUDPreset>();
        if (hudPreset != null) {
            customizeController.SetPreset(hudPreset.GetPreset());
        }

        // Maxima are set before the direct Update call below, so the first frame shows correct
        // gauges.
        shield.maxValue = spaceShipFighter.shieldCapacity;
        structure.maxValue = spaceShipFighter.hullArmor;

        // Called once by hand so the widgets hold real values before the first frame renders.
        Update();

        hudCombatStatistics.Init();
        hudMessages.Init();

        spaceShipFighter.DisableSpaceObjectEvent += OnSpaceShipDisable;

        HandheldCameraController.Instance.Hide();


        // Decides which fire buttons are visible before the markers are built.
        CheckWeaponGroups();

        // One slot per weapon, including null weapons, so marker index i always matches weapon
        // index i; weaponMarkersPositions needs at least as many entries.
        weaponMarkers = new HUDWeaponMarker[spaceShipFighter.weapons.Count];
        for (int i = 0; i < spaceShipFighter.weapons.Count; i++)
        {
            Weapon weapon = spaceShipFighter.weapons[i];
            
            if (weapon == null)
            {
                continue;
            }

            RectTransform markerPosition = weaponMarkersPositions[i];
            HUDWeaponMarker weaponMarkerReference = this.weaponMarkerReference;
            // Missiles and turrets use their own prefab; every other weapon type keeps the generic
            // marker.
            switch (weapon.weaponType)
            {
                case WeaponType.MISSILES:
                    weaponMarkerReference = weaponMissileMarkerReference;
                    break;
                case WeaponType.TURRET:
                    weaponMarkerReference = weaponTurretMarkerReference;
                    break;
            }
            
            GameObject marker = Instantiate(weaponMarkerReference.gameObject);
            HUDWeaponMarker hudWeaponMarker = marker.GetComponent<HUDWeaponMarker>();

            RectTransform markerTransform = hudWeaponMarker.GetComponent<RectTransform>();

            // Scale and local position are reset after reparenting so the clone sits at the slot's
            // origin at unit size.
            markerTransform.SetParent(markerPosition.transform);
            markerTransform.localScale = Vector3.one;
            markerTransform.localPosition = Vector3.zero;

            weaponMarkers[i] = hudWeaponMarker;
            // Records which weapon slot the marker represents.
            hudWeaponMarker.weaponId = i;

            hudWeaponMarker.SetColor(customizeController.GetCurrentPreset().GetColor());

            // These subscriptions are the ones OnDestroy removes; adding another event here needs
            // a matching removal there.
            spaceShipFighter.weapons[i].WeaponReloadStartEvent += hudWeaponMarker.ReloaingStart;
            spaceShipFighter.weapons[i].WeaponReloadingProcessEvent += hudWeaponMarker.ReloadingProgress;
            spaceShipFighter.weapons[i].WeaponReloadCompleteEvent += hudWeaponMarker.ReloaingStop;

            spaceShipFighter.weapons[i].WeaponShootEvent += hudWeaponMarker.Shoot;
        }
        
        // Auto-shooting is on unless the preference is stored as something other than 1, and it
        // picks the fire button sprite.
        bool autoFire = PlayerPrefs.GetInt("auto-shooting", 1) == 1;
        fireImage.sprite = autoFire ? fireAutoButtonSprite : fireButtonSprite;

        var isTutorial = Utilities.IsTutorial();
        // The consumables list is hidden during the tutorial.
        consumbalesList.gameObject.SetActive(!isTutorial); 
        
    }

    /// <summary>
    /// Shows the main fire button only if some weapon is in fire group 0, and the missile button
    /// only if some weapon is in group 1; null weapons are ignored.
    /// </summary>
    private void CheckWeaponGroups()
    {
        var hasFirstGroup = false;
        var hasSecondGroup = false;
        
        foreach (var weapon in PlayerInput.Instance.spaceShip.weapons)
        {
            if (weapon == null) continue;

            if (weapon.fireGroup == 0)
            {
                hasFirstGroup = true;
            }
            if (weapon.fireGroup == 1)
            {
                hasSecondGroup = true;
            }

        }
        
        fireImage.gameObject.SetActive(hasFirstGroup);
        fireMissilesImage.gameObject.SetActive(hasSecondGroup);
    }
    
    /// <summary>
    /// Returns early while there is no player ship, so it is harmless before the ship exists or
    /// after it is gone.
    /// </summary>
    public void Update() {
        if (PlayerInput.Instance == null 
            || PlayerInput.Instance.spaceShip == null 
            || PlayerInput.Instance.spaceShip.transform == null)
            return;

        SpaceShipFighter spaceShipFighter = PlayerInput.Instance.spaceShip;
        
        shield.inputValue = spaceShipFighter.currentShieldCapacity;
        
        // Current over maximum, compared with 0.5: capacity 200 and current 90 give 0.45, so the
        // shield is critical.
        bool criticalState = (1f / spaceShipFighter.shieldCapacity * spaceShipFighter.currentShieldCapacity) < CRITICAL_STATE_FACTOR;
        // The voice plays only on the change into critical, not while it stays critical or when it
        // recovers.
        if (criticalState != this.shieldCritical)
        {
            this.shieldCritical = criticalState;
            if (this.shieldCritical)
            {
                VoiceController.PlayVoice("shield_damaged", spaceShipFighter.faction, 0.8f);
            }
        }
        shield.CriticalState = shieldCritical;

        structure.inputValue = spaceShipFighter.currentHullArmor;
        
        // Same ratio test for the hull: armor 100 and current 60 give 0.6, which is not critical.
        bool isStructureCritical = (1f / spaceShipFighter.hullArmor * spaceShipFighter.currentHullArmor) < CRITICAL_STATE_FACTOR;
        if (isStructureCritical != this.structureCritical)
        {
            this.structureCritical = isStructureCritical;
            if (this.structureCritical)
            {
                VoiceController.PlayVoice("ship_damaged", spaceShipFighter.faction, 0.8f);
            }
        }
        structure.CriticalState = structureCritical;

        // Throttle is scaled to a percentage, so 0.75 is shown as 75.
        throttle.SetThrottle(spaceShipFighter.spaceShipPhysicalBasedModel.throttle * 100);

        fuel.inputValue = spaceShipFighter.GetFuelTankFilling();

        // Forward speed is the local z velocity truncated to a whole number, so 12.9 shows as 12.
        speed.text = ((int)spaceShipFighter.spaceShipPhysicalBasedModel.GetLocalVelocity().z).ToString();
        // Only the ship's roll (z angle) turns the orientation widget.
        shipOrientation.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, spaceShipFighter.transform.rotation.eulerAngles.z));

        // Lock and scan flags are shared across weapons, so with several weapons the last one
        // checked in a frame sets the state; fire range holds while any predictive weapon is on target.
        for (int i = 0; i < weaponMarkers.Length; i++) {
            HUDWeaponMarker weaponMarker = weaponMarkers[i];
            if (weaponMarker == null)
            {
                continue;
            }
            // A marker whose index is past the current weapon count is disabled instead of
            // updated.
            if (i >= spaceShipFighter.weapons.Count)
            {
                weaponMarker.Disable();
            } else if (spaceShipFighter.weapons[i] != null) {

                weaponMarker.SetHeating(spaceShipFighter.weapons[i].GetCurrentHeating());
                weaponMarker.SetChargeCount(spaceShipFighter.weapons[i].currentChargeCount, spaceShipFighter.weapons[i].chargeCount);

                 float accuracy = spaceShipFighter.weapons[i].GetAccuracy();
                 
                 // A negative accuracy is treated as no lock; zero or above counts as locked.
                 var weaponLock = accuracy >= 0.0f;
                 if (weaponLock != this.targetLocked)
                 {
                     this.targetLocked = weaponLock;
                     if (this.targetLocked)
                     {
                         VoiceController.PlayVoice("target_locked", spaceShipFighter.faction, 0.3f);
                     }
                 }
 
                 Radar radar = Radar;
                 if (radar != null)
                 {
                     // Scanning means the radar lock is partway done, strictly between 0 and 1.
                     bool scanning = radar.lockingProgress > 0.0f && radar.lockingProgress < 1.0f;
                     if (scanning != this.targetScanning)
                     {
                         this.targetScanning = scanning;
                         if (this.targetScanning)
                         {
                             VoiceController.PlayVoice("scaning", spaceShipFighter.faction, 0.8f);
                         }
                     }
                 }
                 weaponMarker.SetPreparation(accuracy);
                // Only weapons that calculate prediction move the aim reticle and set the
                // fire-range and accuracy gauges, so with several such weapons the last one in the
                // list wins.
                if (!spaceShipFighter.weapons[i].DontCalculatePredictive)
                {
                    // Projects the turret direction through the HUD camera to place the reticle.
                    Vector2 anglesMarkerPosition = hudCamera.WorldToScreenPoint(spaceShipFighter.weapons[i].GetTurretDirection);
                    weaponAim.rectTransform.position = anglesMarkerPosition;
                    
                    var inFireRange = spaceShipFighter.CheckWeaponOnTarget();
                    if (inFireRange != this.fireRange)
                    {
                        this.fireRange = inFireRange;
                        weaponAnimAnimator.SetBool("Locked", this.fireRange);

                        if (this.fireRange)
                        {
                            VoiceController.PlayVoice("fire_range", spaceShipFighter.faction, 0.1f);
                        }
                    }

                    // Accuracy is shown as a percentage, so 0.42 becomes 42.
                    this.accuracy.inputValue = spaceShipFighter.weapons[i].GetAccuracy() * 100;
                }
            }
        }

        // The missile button exists only when a group 1 weapon was found, and its animator shows
        // whether the ship reports weapons on targets.
        if (fireMissilesImage.gameObject.activeSelf)
        {
            weaponMissilesButtonAnimator.SetBool("Active", spaceShipFighter.IsWeaponOnTargets());
        }

    }

    public void Fire() {
        PlayerInput.Instance.Fire();
    }

    public void Switch() {
        PlayerInput.Instance.UpdateTarget();
    }

    public void OnBattleMenuButton()
    {
        if (UIBattleResultsTable.Instance != null)
        {
            UIBattleResultsTable.Instance.Open();
        }
    }

    /// <summary>
    /// Expects the disabled object to be a SpaceShip; it unsubscribes first so the handler runs
    /// only once.
    /// </summary>
    public void OnSpaceShipDisable(SpaceObject disabledSpaceObject) {
        ((SpaceShip)disabledSpaceObject).DisableSpaceObjectEvent -= OnSpaceShipDisable;

        if (HUDMarkersController.Instance != null && HUDMarkersController.Instance.gameObject != null)
        {
            Destroy(HUDMarkersController.Instance.gameObject);
        }

        if (transform && transform.root)
        {
            // Destroying the root also destroys this HUD, which triggers OnDestroy and its event
            // cleanup.
            Destroy(transform.root.gameObject);
        }
    }

    public void OnDestroy()
    {
        // Cleared only if this instance is the registered one, so a newer HUD keeps its
        // registration.
        if (Instance == this)
        {
            Instance = null;
        }

        for (int i = 0; i < weaponMarkers.Length; i++)
        {
            HUDWeaponMarker weaponMarker = weaponMarkers[i];
            if (weaponMarker == null)
            {
                continue;
            }
            // Weapons past the current count are skipped because no matching weapon remains to
            // unsubscribe from.
            if (i >= PlayerInput.Instance.spaceShip.weapons.Count)
            {
                continue;
            }
            if (PlayerInput.Instance.spaceShip.weapons[i] != null)
            {
                // These removals undo the four subscriptions made in Init and must list the same
                // handlers.
                PlayerInput.Instance.spaceShip.weapons[i].WeaponReloadStartEvent -= weaponMarker.ReloaingStart;
                PlayerInput.Instance.spaceShip.weapons[i].WeaponReloadingProcessEvent -= weaponMarker.ReloadingProgress;
                PlayerInput.Instance.spaceShip.weapons[i].WeaponReloadCompleteEvent -= weaponMarker.ReloaingStop;
                PlayerInput.Instance.spaceShip.weapons[i].WeaponShootEvent -= weaponMarker.Shoot;
            }
            
            
        }
    }
    
    /// <summary>
    /// The effect object is activated before WarpState is called.
    /// </summary>
    public void SetWarp(bool enable)
    {
        warp.gameObject.SetActive(enable);
        warp.WarpState(enable);
    }
}
