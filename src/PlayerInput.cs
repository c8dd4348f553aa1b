/*
 * Turns keyboard input and UI calls into commands on the local player's ship, each guarded by its
 * block flag, and plays voice lines or reports analytics for some actions. Init binds the first
 * instance to the local ship at a tiny throttle. Update rebinds a missing ship and polls keys.
 * When auto-shooting is on, it fires whenever the ship reports its weapon on target.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
    public static PlayerInput Instance { get; private set; }
  
    [HideInInspector]
    public SpaceShipFighter spaceShip;

    public bool blockFire = false;
    public bool blockThrottle = false;
    public bool blockForsage = false;
    public bool blockControl = false;
    private bool autoShooting;
 
    
    public void Init()
    {
        if(Instance == null)
        { 
            Instance = this;
            spaceShip = SpaceShipNetworkBehaviour.Local.owner; 
            spaceShip.SetThrottle(0.0001f);
        }
        // Read on every Init call, even when another instance already holds Instance.
        autoShooting = PlayerPrefs.GetInt("auto-shooting", 1) == 1;
    }

    public void Fire()
    {
        if (blockFire) return;
        spaceShip.ActivateWeapon(0);
    }

    public void FireMissiles()
    {
        if (blockFire) return;
        // Checked before activation, so the voice line plays only when the missiles are ready.
        if (spaceShip.WeaponIsReady(1))
        {
            VoiceController.PlayVoice("launch_missiles", Instance.spaceShip.faction, 1, true);
        }
        spaceShip.ActivateWeapon(1);
    }

    public bool UseConsumable(ConsumableType type)
    {
        if (blockControl) return false;
        var internalMgr = spaceShip.GetComponent<ConsumablesManager>();
        
        if (internalMgr.CanUseConsumable(type))
        {
            // Spends locally and then sends the network command; the return value tells callers
            // whether anything was used.
            internalMgr.SpendConsumable(type);
            spaceShip.networkBehaviour.CallCmdUseConsumable((int)type);

            switch (type)
            {
                case ConsumableType.ShieldCharge:
                    VoiceController.PlayVoice("shield_restore", spaceShip.faction);
                    break;
            }

            var eventObject = new System.Collections.Generic.Dictionary<string, object>();
            eventObject.Add("type", type.ToString());
            AppMetrica.Instance.ReportEvent("Use consumable", eventObject);

            return true;
        }

        return false;
    }

    public void SetDirection(Vector3 direction)
    {
        if (blockControl) return;
        spaceShip.SetDirection(direction);
    }

    public void ThrottleDown()
    {
        if (blockThrottle) return;
        // Moves the throttle by 0.5 per second of holding, so at 60 fps each frame subtracts about
        // 0.0083; no bound is applied here.
        spaceShip.SetThrottle(spaceShip.spaceShipPhysicalBasedModel.throttle - Time.deltaTime * 0.5f);
    }

    public void ThrottleUp()
    {
        if (blockThrottle) return;
        spaceShip.SetThrottle(spaceShip.spaceShipPhysicalBasedModel.throttle + Time.deltaTime * 0.5f);
    }

    public void SetThrottle(float throttle)
    {
        if (blockThrottle) return;
        spaceShip.SetThrottle(throttle);
    }

    public void SetThrottleForce(float throttle)
    {
        // Ignores blockThrottle, unlike SetThrottle.
        spaceShip.SetThrottleForce(throttle);
    }

    public void ForsageStart()
    {
        if (blockForsage) return;
        spaceShip.Forsage();
        // The voice plays only if the ship reports forsage as active after the call.
        if (spaceShip.forsage)
        {
            VoiceController.PlayVoice("full_speed", spaceShip.faction, 0.2f, true);
        }
    }

    public void UpdateTarget()
    {
        if (blockFire) return;
        spaceShip.ResetTarget();
    }

    public void Update()
    {
        // Rebinds once the local ship appears after spaceShip was null.
        if(spaceShip == null && SpaceShipNetworkBehaviour.Local != null){
            spaceShip = SpaceShipNetworkBehaviour.Local.owner;
        }
       
        // GetKey acts on every frame the key is held, while GetKeyDown below acts once per press.
        if (Input.GetKey(KeyCode.Space))
        {
            Fire();
        }

        if (Input.GetKey(KeyCode.W))
        {
            ThrottleUp();
        }

        if (Input.GetKey(KeyCode.S))
        {
            ThrottleDown();
        }
        
        if(Input.GetKeyDown(KeyCode.E))
        {
            UpdateTarget();
        }

        if(Input.GetKeyDown(KeyCode.LeftShift))
        {
            ForsageStart();
        }

        UpdateAutoShooting();
    }

    private void UpdateAutoShooting()
    {
        // Fires only when there is a sighting system, a current target and the weapon on target;
        // these checks run every frame.
        if (!autoShooting) return;
        var sight = spaceShip.GetSightingSystem();
        if (sight == null) return;
        var target = sight.target;
        if (target == null) return;
        if (!spaceShip.IsWeaponOnTargets()) return;
        Fire();
    }
}
