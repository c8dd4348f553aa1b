/*
 * Runs one use of a consumable on a ship: an immediate burst when constructed, a tick each second
 * while active, then a reload countdown. The owner must call Update every frame; the effect passes
 * from using, to expired and reloading, to released. Timers are ObscuredFloat values and are cast
 * back to float when read.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ConsumableEffect 
{
    private SpaceShipFighter spaceShip;
    private ConsumableType consumableType;
    private ObscuredFloat durationMax;
    private ObscuredFloat currentDuration;
    private ObscuredFloat effectApplyTime;
    private ObscuredFloat reloadMax;
    private ObscuredFloat currentReload;
    private bool expired;
    private bool reloaded;

    public ConsumableEffect(SpaceShipFighter ship,ConsumableType type, float duration,float reload)
    {
        spaceShip = ship;
        consumableType = type;
        durationMax = duration;
        reloadMax = reload;
        currentDuration = durationMax;
        currentReload = reloadMax;
        // The opening burst is five ticks at once, e.g. Repair sends 0.15 × 5 = 0.75 to
        // ApplyStructureRepair.
        OnUseEffectApply();
    }

    public void Update()
    {
        float delta = Time.deltaTime;
        if (!expired)
        {
            currentDuration -= delta;
            if (currentDuration <= 0)
            {
                expired = true;
            }
            // With a duration of 10, about ten one-second ticks follow the burst; the tick timer
            // still advances on the frame the effect expires.
            effectApplyTime += delta;
            if (effectApplyTime >= 1f)
            {
                OnEffectApply();
                // Resetting to 0 instead of subtracting 1 drops the frame overshoot, so ticks land
                // slightly after each whole second.
                effectApplyTime = 0;
            }
        }
        // Reload starts on the same frame as expiry because expired was set just above.
        if (expired && !reloaded)
        {
            currentReload -= delta;
            if (currentReload <= 0)
            {
                reloaded = true;
            }
        }
    }

    private void OnUseEffectApply()
    {
        OnEffectApply(5f);
    }

    private void OnEffectApply(float multiplier = 1f)
    {
        // A destroyed or missing ship makes ticks do nothing while the timers keep running.
        if(spaceShip == null)
        {
            return;
        }

        float effectValue = ConsumableTypeMethods.GetEffectValue(consumableType);
        switch (consumableType)
        {
            case ConsumableType.Repair:
                spaceShip.ApplyStructureRepair(effectValue * multiplier);
                break;
            case ConsumableType.ShieldCharge:
                spaceShip.ApplyShieldRepair(effectValue * multiplier);
                break;
        }
    }

    public float GetCurrentDurationProcent()
    {
        // Falls from 1 to 0, e.g. max 10 and current 2.5 give 0.25; the last frame can leave it
        // slightly below 0.
        return 1f / (float)durationMax * (float)currentDuration;
    }

    public float GetCurrentReloadingProcent()
    {
        if (expired)
        {
            // Stays 0 while the effect is active, then counts down from 1 to 0 during the reload.
            return 1f / (float)reloadMax * (float)currentReload;
        }
        return 0;
    }

    public ConsumableType GetConsumableType()
    {
        return consumableType;
    }

    public bool IsExpired()
    {
        return expired;
    }

    public bool IsUsing()
    {
        return expired == false && (float)currentDuration > 0;
    }

    public bool IsReloading()
    {
        return expired == true && (float)currentReload > 0;
    }

    /// <summary>
    /// True only after both the duration and the reload countdowns have finished.
    /// </summary>
    public bool IsReleased()
    {
        return expired == true && reloaded == true;
    }
}
