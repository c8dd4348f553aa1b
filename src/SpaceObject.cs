/*
 * Models a damageable object with a shield and a hull. Init registers it in the static
 * spaceObjects table by instance ID, caches its Standard-shader renderers and fills shield and
 * hull to their configured maxima. ApplyDamage sends incoming damage to ApplyShieldDamage first
 * and reaches ApplyStructureDamage only once the shield is empty. It then raises the damage event
 * and disables the object when the hull reaches zero. Subclasses override OnDamageTaken,
 * CalculateShipProperties and DisableSpaceObject, while static and instance events let other code
 * follow creation, damage, disabling and destruction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public partial class SpaceObject : MonoBehaviour
{
    //Static data
    public static Hashtable spaceObjects = new Hashtable();
    /// <summary>
    /// Static events fire for every SpaceObject, so a listener sees all objects without subscribing
    /// to each one.
    /// </summary>
    public static event Action<SpaceObject> CreateSpaceObjectEvent;
    public static event Action<SpaceObject> DestroySpaceObjectEvent;
    public static event Action<SpaceObject> StaticDisableSpaceObjectEvent;
    /// <summary>
    /// Can be filled in the inspector; a non-empty list stops CacheMeshRenderers from searching
    /// again.
    /// </summary>
    [SerializeField]
    private List<MeshRenderer> meshRenderers;
    //Space Object Props
    public int objectGroup = 0;
    /*
     * Shield
     */
    public float mass = 0f;
    /// <summary>
    /// Maximum values; Init copies them into currentShieldCapacity and currentHullArmor, and
    /// repairs never exceed them.
    /// </summary>
    public float shieldCapacity = 0f;
    public float hullArmor = 0f;
    /// <summary>
    /// Multipliers on raw damage: 2 doubles what the shield or hull loses per point, 0.5 halves it.
    /// </summary>
    public float shieldDamageFactor = 1f;
    public float hullArmorDamageFactor = 1f;
    /*
     * Shield Repear
     */
    public float shieldRecoveryValue = 0f;
    //Space Object state
    public bool alwaysLockedTarget = false;
    //Current state
    public float currentShieldCapacity { get; protected set; }
    public float currentHullArmor { get; protected set; }
    /// <summary>
    /// Read from the rigidbody when it is simulated locally, or from the network sync when it is
    /// kinematic.
    /// </summary>
    public Vector3 velocity { get; protected set; }
    //events
    public event Action<float, float, AttackArgs> DamageTakenEvent;
    public event Action<SpaceObject> DisableSpaceObjectEvent;
    //components
    private Rigidbody rBody;
    private NetworkTransformSync transformSync;
    protected ForceShield forceShield;
    //space object copmonents
    public SpaceShipNetworkBehaviour networkBehaviour;
    public virtual void SetObjectType(ResourceBuildManager.BuildType type) { }
    /// <summary>
    /// Returns the newest entry, or a default AttackArgs when no attack has been recorded or the
    /// list is null.
    /// </summary>
    public AttackArgs GetLastAttackArgs()
    {
        if (lastAttack != null && lastAttack.Count > 0)
        {
            return lastAttack[lastAttack.Count - 1];
        }
        return new AttackArgs();
    }
    /// <summary>
    /// Registration is guarded by Contains, so calling Init twice does not throw on a duplicate
    /// key.
    /// </summary>
    public virtual void Init()
    {
        //cache
        if (!spaceObjects.Contains(GetInstanceID()))
        {
            spaceObjects.Add(GetInstanceID(), this);
        }
        CacheMeshRenderers();
        networkBehaviour = GetComponent<SpaceShipNetworkBehaviour>();
        // Create listeners run before the current shield and hull are set, so they still see the
        // old values at this point.
        if(CreateSpaceObjectEvent != null)
        {
            CreateSpaceObjectEvent(this);
        }
        currentShieldCapacity = shieldCapacity;
        currentHullArmor = hullArmor;
        rBody = GetComponent<Rigidbody>();
        transformSync = GetComponent<NetworkTransformSync>();

        forceShield = GetComponentInChildren<ForceShield>();
        if (forceShield != null)
        {
            forceShield.SetOwner(this);
        }
        // Objects without a rigidbody keep velocity at its default zero.
        if (rBody == null) return;
        if (rBody.isKinematic == false)
        {
            velocity = rBody.velocity;
        }
        else
        {
            velocity = transformSync.networkVelocity;
        }
    }
    /// <summary>
    /// Returns at once when the list already holds entries; otherwise it collects each child
    /// renderer, inactive ones included, that has at least one material whose shader name contains
    /// "Standard", adding it only once.
    /// </summary>
    private void CacheMeshRenderers()
    {
        if (meshRenderers == null)
        {
            meshRenderers = new List<MeshRenderer>();
        }
        else if (meshRenderers.Count > 0)
        {
            return;
        }
        var meshRendererComponents = transform.GetComponentsInChildren<MeshRenderer>(true);
        foreach (var meshRenderer in meshRendererComponents)
        {
            // In play mode, renderer.materials gives per-renderer instances; in edit mode
            // sharedMaterials is read so no instances are created.
            var materials = Application.isPlaying ? meshRenderer.materials : meshRenderer.sharedMaterials;
            foreach (var material in materials)
            {
                if (material.shader.name.Contains("Standard") && !meshRenderers.Contains(meshRenderer))
                {
                    meshRenderers.Add(meshRenderer);
                }
            }
        }
    }
    public List<MeshRenderer> GetMeshRenderers()
    {
        return meshRenderers;
    }
    /// <summary>
    /// Subtracts both amounts directly, with no factors, clamping or death check, then raises
    /// DamageTakenEvent.
    /// </summary>
    public virtual void ForceApplyDamage(float shieldDamage, float structureDamage, AttackArgs attackArgs)
    {
        currentShieldCapacity -= shieldDamage;
        currentHullArmor -= structureDamage;
        if (DamageTakenEvent != null)
        {
            DamageTakenEvent(shieldDamage, structureDamage, attackArgs);
        }
    }
    public void ApplyDamage(AttackArgs attackArgs)
    {
        ApplyDamage(attackArgs, null, null);
    }
    public void ApplyDamage(AttackArgs attackArgs, Action<bool> killedCallback)
    {
        ApplyDamage(attackArgs, null, killedCallback);
    }
    public void ApplyDamage(AttackArgs attackArgs, Action<float, float> attackCallback)
    {
        ApplyDamage(attackArgs, attackCallback, null);
    }
    /// <summary>
    /// Example: damage 10, shieldDamageFactor 2, shield 6 leaves the shield at 0 with 6 absorbed.
    /// The hull then takes (10 - 6/2) = 7 times hullArmorDamageFactor. A shield with any capacity
    /// left takes the whole hit and the hull takes nothing.
    /// </summary>
    public void ApplyDamage(AttackArgs attackArgs, Action<float, float> attackCallback, Action<bool> killedCallback)
    {
        float currentDamage = attackArgs.damage;
        float shieldDamage = ApplyShieldDamage(currentDamage);
        float structureDamage = 0f;
        if (currentShieldCapacity == 0f)
        {
            // Passes the raw damage minus the raw share the shield absorbed (its scaled share over
            // the factor).
            structureDamage = ApplyStructureDamage(currentDamage - shieldDamage / shieldDamageFactor);
        }
        if (attackCallback != null)
        {
            attackCallback(shieldDamage, structureDamage);
        }
        OnDamageTaken(shieldDamage,structureDamage, attackArgs);

        // Death is judged after the callbacks and events, so listeners still see the object before
        // it is disabled.
        if (currentHullArmor <= 0f)
        {
            if (killedCallback != null)
                killedCallback(true);
            DisableSpaceObject();
        }
        else
        {
            if (killedCallback != null)
                killedCallback(false);
        }
    }
    /// <summary>
    /// Returns the scaled damage the shield actually absorbed. Example: damage 10, factor 2, shield
    /// 6 gives 20 scaled, overflow (20-6)/2 = 7 raw, returned 6, shield 0.
    /// </summary>
    public float ApplyShieldDamage(float currentDamage)
    {
        // A shield that is already at or below zero absorbs nothing and returns 0.
        if (currentShieldCapacity > 0f)
        {
            float damage = currentDamage * shieldDamageFactor;
            if (damage > currentShieldCapacity)
            {
                var tempDamage = (damage - currentShieldCapacity) / shieldDamageFactor;
                currentShieldCapacity = 0f;
                damage -= tempDamage * shieldDamageFactor;
            }
            else
            {
                currentShieldCapacity -= damage;
            }
            return damage;
        }
        return 0f;
    }
    /// <summary>
    /// repairProcent is a fraction of the maximum: 0.25 on a 200 shield adds 50, capped at 200.
    /// </summary>
    public virtual void ApplyShieldRepair(float repairProcent = 1f)
    {
        var repairValue = shieldCapacity * repairProcent;
        currentShieldCapacity += repairValue;
        if (currentShieldCapacity > shieldCapacity)
            currentShieldCapacity = shieldCapacity;
    }
    public virtual void ApplyStructureRepair(float repairProcent = 1f)
    {
        var repairValue = hullArmor * repairProcent;
        currentHullArmor += repairValue;
        if (currentHullArmor > hullArmor)
            currentHullArmor = hullArmor;
    }
    /// <summary>
    /// Scales by hullArmorDamageFactor, subtracts, and disables the object at zero or below; the
    /// returned value is the scaled loss.
    /// </summary>
    public float ApplyStructureDamage(float currentDamage)
    {
        float damage = currentDamage * hullArmorDamageFactor;
        currentHullArmor -= damage;
        if (currentHullArmor <= 0f)
        {
            DisableSpaceObject();
        }
        return damage;
    }
    protected virtual void CalculateShipProperties()
    {
        // With shieldCapacity 0 this test is false, so the division below never divides by zero.
        if (currentShieldCapacity < shieldCapacity)
        {
            // Regeneration slows as the shield fills: at 50 of 100 the rate is 0.51 ×
            // shieldRecoveryValue per second, and at 99 of 100 it is 0.02 ×.
            currentShieldCapacity += shieldRecoveryValue * (1.01f - currentShieldCapacity / shieldCapacity) * Time.deltaTime;
        }

        if (rBody == null)
            return;

        if (rBody.isKinematic == false)
        {
            velocity = rBody.velocity;
        }
        else
        {
            velocity = transformSync.networkVelocity;
        }
    }
    protected virtual void OnDamageTaken(float shieldDamage, float structureDamage, AttackArgs attackArgs)
    {
        if (DamageTakenEvent != null)
        {
            DamageTakenEvent(shieldDamage, structureDamage, attackArgs);
        }
    }
    /// <summary>
    /// Raises the per-object event before the static one; subclasses decide what disabling actually
    /// does.
    /// </summary>
    protected virtual void DisableSpaceObject()
    {
        if (DisableSpaceObjectEvent != null)
        {
            DisableSpaceObjectEvent(this);
        }
        if(StaticDisableSpaceObjectEvent != null)
        {
            StaticDisableSpaceObjectEvent(this);
        }
    }
    /// <summary>
    /// Removes the registry entry so spaceObjects holds only live objects, then notifies static
    /// listeners.
    /// </summary>
    protected virtual void OnDestroy()
    {
        spaceObjects.Remove(GetInstanceID());
        if (DestroySpaceObjectEvent != null)
        {
            DestroySpaceObjectEvent(this);
        }
    }
    /// <summary>
    /// Returns false only when there is no ConsumablesManager; otherwise it returns true whatever
    /// the manager does.
    /// </summary>
    public bool UseConsumable(ConsumableType consumableType)
    {
        ConsumablesManager conManager = GetComponent<ConsumablesManager>();
        if (conManager == null)
            return false;
        conManager.UseConsumable(consumableType);
        return true;
    }
}
