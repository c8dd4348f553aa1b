/*
 * Extends SpaceObject into a ship with direction and throttle input forwarded to a physics model,
 * a fuel-limited forsage burn, on-board fires started by hull hits, and delayed destruction after
 * disabling. Damage arrives through the base ApplyDamage into the OnDamageTaken override. That
 * override records the attacker in lastAttack, pushes the rigidbody, and may start FireProcess.
 * DisableSpaceObject stops all coroutines, ending any running burn or fire, and destroys the game
 * object one to three seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class SpaceShip : SpaceObject
{
    //Ship physics model
    public SpaceShipPhysicalBasedModel spaceShipPhysicalBasedModel;

    [Header("Camera View modes presets")]
    [SerializeField]
    private List<PlayerCameraViewMode> cameraViewModes;

    [Header("Faction for this ship")]
    public Faction faction;

    //Static props
    public const float onBoardFireMinTimeLength = 5f;
    /// <summary>
    /// Also used as the impulse multiplier when a hit pushes the ship.
    /// </summary>
    public const float onBoardFireMaxTimeLength = 10f;
    public const float onBoardFireTickTime = 0.5f;
    //General ship props
    public float forsageFuel;
    public float fuelConsumption;
    public float fuelRegeneration;
    public float onBoardFireResist;
    //Current state
    public float currentFuel { get; protected set; }
    public float throttle;
    public bool forsage;
    public bool isFireOnBoard { get; protected set; }
    //static ship types
    public ResourceBuildManager.BuildType objectType { get; protected set; }

    public event Action DestroyShipEvent;
    public event Action<Vector3> SetDirectionEvent;
    public event Action<float> SetThrottleEvent;
    public event Action<bool> ForsageModeEvent;
    public event Action<bool> FireOnBoardEvent;
    public event Action<bool> FireOnBoardNetworkEvent;

    public event Action<float> OverGEvent;
    private Coroutine m_forsageProcess;
    private Coroutine m_fireProcess;
    public override void Init()
    {
        // Set before base.Init so the create event and GetLastAttackArgs already see an empty list
        // and a full tank.
        lastAttack = new List<AttackArgs>();
        currentFuel = forsageFuel;
        base.Init();
    }
    
    public void SetDirection(Vector3 inputDirection)
    {
        spaceShipPhysicalBasedModel.SetDirection(inputDirection);
        if (SetDirectionEvent != null)
        {
            SetDirectionEvent(inputDirection);
        }
    }
    public float GetThrottle()
    {
        return throttle;
    }
    public bool GetForsage()
    {
        return forsage;
    }
    /// <summary>
    /// Ignored while forsage is set, so the burn keeps control of the throttle until it ends or
    /// SetThrottleForce cancels it.
    /// </summary>
    public void SetThrottle(float inputThrottle)
    {
        if (forsage)
        {
            return;
        }
        inputThrottle = Mathf.Clamp(inputThrottle, 0f, 1f);
        throttle = inputThrottle;
        if (SetThrottleEvent != null)
        {
            SetThrottleEvent(inputThrottle);
        }
    }
    /// <summary>
    /// Cancels a running burn, clears forsage first so SetThrottle is accepted, then reports
    /// forsage as off.
    /// </summary>
    public void SetThrottleForce(float inputThrottle)
    {
        if(m_forsageProcess != null)
        {
            StopCoroutine(m_forsageProcess);
        }
        forsage = false;
        SetThrottle(inputThrottle);
        
        if (ForsageModeEvent != null)
        {
            ForsageModeEvent(forsage);
        }
    }
    public void Forsage()
    {
        // Each burn costs fuelConsumption up front; with less fuel left, the call does nothing.
        if (currentFuel < fuelConsumption) return;
        currentFuel -= fuelConsumption;
        forsage = true;
        if (ForsageModeEvent != null)
        {
            ForsageModeEvent(forsage);
        }
        SetThrottle(1f);
        // A burn started again replaces the running one, so only the newest can be cancelled.
        if (m_forsageProcess != null)
        {
            StopCoroutine(m_forsageProcess);
        }
        m_forsageProcess = StartCoroutine(ForsageProcess(Time.time));
        
    }
    private IEnumerator ForsageProcess(float startTime)
    {
        // Every frame for forsageTime seconds it drives the physics model at forsagePower directly
        // and raises a 0.3 over-G effect.
        while(Time.time < startTime + spaceShipPhysicalBasedModel.forsageTime)
        {
            AddOverGFX(0.3f);
            spaceShipPhysicalBasedModel.SetThrottle(spaceShipPhysicalBasedModel.forsagePower);
            yield return null;
        }
        // forsage is cleared before SetThrottle, since SetThrottle ignores input while it is set.
        forsage = false;
        SetThrottle(1f);
        if (ForsageModeEvent != null)
        {
            ForsageModeEvent(forsage);
        }
    }
    public float GetFuelTankFilling()
    {
        // A fraction between 0 and 1, because CalculateShipProperties clamps currentFuel to
        // forsageFuel.
        return currentFuel / forsageFuel;
    }
    public void AddOverGFX(float power)
    {
        if (OverGEvent != null)
        {
            OverGEvent(power);
        }
    }
    #region Ship properties
    public override void ForceApplyDamage(float shieldDamage, float structureDamage, AttackArgs attackArgs)
    {
        base.ForceApplyDamage(shieldDamage, structureDamage, attackArgs);

        // The impulse is direction × 10 × damage at attackPoint, converted from the physics
        // model's local space to world space.
        spaceShipPhysicalBasedModel.rigidBody.AddForceAtPosition(
            attackArgs.attackDirection * onBoardFireMaxTimeLength * attackArgs.damage, 
            spaceShipPhysicalBasedModel.transform.TransformPoint(attackArgs.attackPoint), 
            ForceMode.Impulse);
    }
    /// <summary>
    /// Merges hits by attacker and moves that attacker to the end, so the last entry is always the
    /// newest attacker. Example: A 5, B 3, A 4 gives [B 3, A 9].
    /// </summary>
    private AttackArgs ApplyAttackArgs(AttackArgs attackArgs)
    {
        for(int i = 0; i < lastAttack.Count; i++)
        {
            if(lastAttack[i].attacker == attackArgs.attacker)
            {
                AttackArgs tempAttackArgs = lastAttack[i];
                tempAttackArgs.damage += attackArgs.damage;
                lastAttack.RemoveAt(i);
                lastAttack.Add(tempAttackArgs);
                return tempAttackArgs;
            }
        }
        lastAttack.Add(attackArgs);
        return lastAttack[lastAttack.Count - 1];
    }
    protected override void OnDamageTaken(float shieldDamage, float structureDamage, AttackArgs attackArgs)
    {
        base.OnDamageTaken(shieldDamage, structureDamage, attackArgs);

        float damage = attackArgs.damage;        
        ApplyAttackArgs(attackArgs);
        spaceShipPhysicalBasedModel.rigidBody.AddForceAtPosition(
            attackArgs.attackDirection * onBoardFireMaxTimeLength * damage, 
            spaceShipPhysicalBasedModel.transform.TransformPoint(attackArgs.attackPoint),
            ForceMode.Impulse);

        // Fires start only on hull damage and only when none is burning; with onBoardFireResist
        // 0.7, about 30% of such hits ignite.
        if (structureDamage != 0 && UnityEngine.Random.Range(0.0f, 1.0f) > onBoardFireResist && isFireOnBoard == false)
        {
            Debug.LogFormat("{0} {1} - {2}: fire on board", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
            float fireTime = UnityEngine.Random.Range(onBoardFireMinTimeLength, onBoardFireMaxTimeLength);
            m_fireProcess = StartCoroutine(FireProcess(fireTime));
        }
    }
    public override void ApplyStructureRepair(float repairProcent = 1F)
    {
        base.ApplyStructureRepair(repairProcent);
        // Any repair puts out a running fire: the coroutine is stopped and FireOnBoardEvent
        // reports false.
        if (isFireOnBoard)
        {
            if (m_fireProcess != null)
            {
                StopCoroutine(m_fireProcess);
                m_fireProcess = null;
            }
            ForceFire(false);
        }
    }
    protected override void CalculateShipProperties()
    {
        base.CalculateShipProperties();
        // Fuel regenerates every call and is kept within 0 and forsageFuel.
        currentFuel += fuelRegeneration * Time.deltaTime;
        currentFuel = Mathf.Clamp(currentFuel, 0f, forsageFuel);

    }
    #endregion
    public void ForceFire(bool fire)
    {
        isFireOnBoard = fire;
        if (FireOnBoardEvent != null)
        {
            FireOnBoardEvent(isFireOnBoard);
        }
    }
    private IEnumerator FireProcess(float time)
    {
        float startTime = Time.time;
        isFireOnBoard = true;

        if (FireOnBoardNetworkEvent != null)
        {
            FireOnBoardNetworkEvent(isFireOnBoard);
        }
        var attackArgs = GetLastAttackArgs();
        while (Time.time < startTime + time)
        {
            // Each 0.5 s tick deals 5% of maximum hull, scaled by the hull factor: hull 200 with
            // factor 1 loses 10 per tick. The damage is reported with the last attacker's data.
            attackArgs.damage = ApplyStructureDamage(hullArmor * 0.05f);
            networkBehaviour.CallCmdFireDamage(0f, attackArgs.damage, attackArgs);
            yield return new WaitForSeconds(onBoardFireTickTime);
        }
        isFireOnBoard = false;
        if (FireOnBoardNetworkEvent != null)
        {
            FireOnBoardNetworkEvent(isFireOnBoard);
        }
    }
    #region DestroyProcess
    public void ForceDisableSpaceObject()
    {
        // Disables without scheduling destruction; the enabled check makes repeated calls do
        // nothing.
        if (enabled == false) return;
        enabled = false;
        StopAllCoroutines();
        base.DisableSpaceObject();
    }
    protected override void DisableSpaceObject()
    {
        // The enabled check stops a second death, for example from both ApplyStructureDamage and
        // ApplyDamage, from scheduling destruction twice.
        if (enabled == false) return;
        enabled = false;
        StopAllCoroutines();
        base.DisableSpaceObject();
        float time = UnityEngine.Random.Range(1f,3f);
        StartCoroutine(DestroyProcess(time));
    }
    private IEnumerator DestroyProcess(float delay)
    {
        // After the random delay, listeners get DestroyShipEvent, then the game object is
        // destroyed, which runs the base OnDestroy cleanup.
        yield return new WaitForSeconds(delay);
        DestroyShip();
        ForceDestroy();
    }
    public void ForceDestroy()
    {
        Destroy(gameObject);
    }
    public void DestroyShip()
    {
        if(DestroyShipEvent != null)
        {
            DestroyShipEvent();
        }
    }
    #endregion
    public List<PlayerCameraViewMode> GetCameraViewModes()
    {
        return cameraViewModes;
    }
}
