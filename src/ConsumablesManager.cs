using System.Collections.Generic;
using UnityEngine;

public class ConsumablesManager : MonoBehaviour
{
    private List < ConsumableReference > consumables;
    private List < ConsumableEffect > effects;
    private SpaceShipFighter spaceShip;
    private bool waitingForResponse;

    // Use this for initialization
    void Start()
    {
        if (effects == null)
        {
            effects = new List < ConsumableEffect >();
        }
        if (consumables == null)
        {
            consumables = new List < ConsumableReference >();
        }
        // Only these two types are registered, so SpendConsumable does nothing for any other type;
        // a type added twice would send two requests per use.
        consumables.Add(new ConsumableReference(ConsumableType.Repair));
        consumables.Add(new ConsumableReference(ConsumableType.ShieldCharge));
    }

    public void Init(SpaceShipFighter fighter)
    {
        // Must be called before UseConsumable, otherwise effects are created with a null ship.
        this.spaceShip = fighter;
    }
 

    // Update is called once per frame
    void Update()
    {
        // update all consumable effects
        bool anyReleased = false;
        foreach (ConsumableEffect effect in this.effects)
        {
            effect.Update();
            if (effect.IsReleased())
            {
                anyReleased = true;
            }
        }
        // if any consumable effect is released we remove it from the list
        if (anyReleased)
        {
            // Removal runs backwards in a second pass because removing inside the foreach above
            // would invalidate its enumerator.
            for (int i = effects.Count - 1; i > -1; i--)
            {
                if (effects[i].IsReleased())
                {
                    effects.RemoveAt(i);
                }
            }
        }
    }

    public ConsumableEffect GetConsumableEffect(ConsumableType consumableType)
    {
        foreach (ConsumableEffect effect in this.effects)
        {
            if (effect.GetConsumableType() == consumableType)
            {
                return effect;
            }
        }
        return null;
    }

    public bool CanUseConsumable(ConsumableType consumableType)
    {
        // player can't use consumables while we wait for a response from the backend
        if (waitingForResponse)
        {
            return false;
        }
        // player must have them (this is an additional protection, that should never help, as UI shouldn't let him select them without having them)
        if (ConsumableTypeMethods.GetCount(consumableType) <= 0)
        {
            return false;
        }
        // player can't use them when they are already applied to the ship
        foreach (ConsumableEffect effect in this.effects)
        {
            // Only one effect per type may be active at a time, which is also why
            // GetConsumableEffect can return the first match.
            if (effect.GetConsumableType() == consumableType)
            {
                return false;
            }
        }
        // all other cases make it possible to use
        return true;
    }

    /// <summary>
    /// Spending only asks the backend to deduct the item; the effect itself is applied separately
    /// through UseConsumable.
    /// </summary>
    public void SpendConsumable(ConsumableType consumableType)
    {
        if (!CanUseConsumable(consumableType))
        {
            return;
        }
        foreach (ConsumableReference consumable in this.consumables)
        {
            if (consumable.GetConsumableType() != consumableType)
            {
                continue;
            }
            // inform backend manager about consumable usage, and remove it from the character

            // wait for response from backend before sending another request
            waitingForResponse = true;

            // The flag is set before the request and cleared when it answers, success or error, so
            // a failed request does not block all further spending.
            BackendManager.SpendConsumables(ConsumableTypeMethods.GetDBName(consumableType),delegate { waitingForResponse = false; },delegate(HttpCharacter character)
            {
                BackendManager.UpdateProfileData(character, true);
                // Cleared after the profile update so a check made in between still sees the old
                // count as pending.
                waitingForResponse = false;
            });
        }
    }

    public void UseConsumable(ConsumableType consumableType)
    {
        switch (consumableType)
        {
            // call specified effect function
            case ConsumableType.Repair:
            case ConsumableType.ShieldCharge:
                // Each use creates a new effect; it stays in the list until it reports released in
                // Update.
                effects.Add(new ConsumableEffect(this.spaceShip, consumableType, ConsumableTypeMethods.GetDurationTime(consumableType), ConsumableTypeMethods.GetReloadTime(consumableType)));
                break;
            default:
                break;
        }
    }
}
