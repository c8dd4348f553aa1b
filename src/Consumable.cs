/*
 * Maps each ConsumableType to fixed tuning numbers, storage names and the player's owned count
 * through extension methods, and wraps a type in a serializable ConsumableReference. Numeric
 * lookups log an error for unknown types and return 0; the name lookups return an empty string and
 * GetCount returns 0 without logging.
 */
using System;
using UnityEngine;

public class ConsumableReference
{
    [SerializeField]
    private ConsumableType consumableType;

    public ConsumableReference(ConsumableType type)
    {
        consumableType = type;
    }

    public ConsumableType GetConsumableType()
    {
        return consumableType;
    }
}


public static class ConsumableTypeMethods
{
    /// <summary>
    /// Both known types share a 10 duration; unknown types fall out of the switch to the 0 at the
    /// end.
    /// </summary>
    public static float GetDurationTime(this ConsumableType type)
    {
        switch (type)
        {
            case ConsumableType.Repair:
            case ConsumableType.ShieldCharge:
                return 10;
            default: Debug.LogError("Unknown consumbale type");
                break;
        }
        return 0;
    }

    /// <summary>
    /// Per-tick amount that ConsumableEffect passes to the ship's repair calls, e.g. 0.15 per
    /// second and 0.75 for the opening burst.
    /// </summary>
    public static float GetEffectValue(this ConsumableType type)
    {
        switch (type)
        {
            case ConsumableType.Repair:
                return 0.15f;
            case ConsumableType.ShieldCharge:
                return 0.15f;
            default:
                Debug.LogError("Unknown consumbale type");
                break;
        }
        return 0;
    }

    public static float GetReloadTime(this ConsumableType type)
    {
        switch (type)
        {
            case ConsumableType.Repair:
            case ConsumableType.ShieldCharge:
                return 5;
            default: Debug.LogError("Unknown consumbale type");
                break;
        }
        return 0;
    }

    /// <summary>
    /// Spelling differs from GetName for Repair ("repairkit" versus "repairskit"), so each caller
    /// must use the method matching its data.
    /// </summary>
    public static string GetDBName(this ConsumableType type)
    {
        switch (type)
        {
            case ConsumableType.Repair:
                return "repairkit";
            case ConsumableType.ShieldCharge:
                return "shieldkit";
            default:
                return String.Empty;
        }
    }

    public static string GetName(this ConsumableType type)
    {
        switch (type)
        {
            case ConsumableType.Repair:
                return "repairskit";
            case ConsumableType.ShieldCharge:
                return "shieldkit";
            default:
                return String.Empty;
        }
    }

    /// <summary>
    /// Reads live counts from UserManager.Instance.userInfo, so that instance must exist before
    /// this is called.
    /// </summary>
    public static int GetCount(this ConsumableType type)
    {
        switch (type)
        {
            case ConsumableType.Repair:
                return UserManager.Instance.userInfo.repairskit;
            case ConsumableType.ShieldCharge:
                return UserManager.Instance.userInfo.shieldkit;
            default:
                return 0;
        }
    }
}
