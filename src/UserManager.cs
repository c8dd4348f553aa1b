/*
 * Holds the current user's settings and ship data, and relays ship operations to the backend. Ship
 * set queries read the local userInfo. Buy, sell and select requests go through BackendManager and
 * run their callbacks only on success. Ship and module purchase failures go to
 * ApplicationManager.OnNotification, and the other requests' failures go to OnError.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Manages current user settings.
/// </summary>
public class UserManager : MonoBehaviour
{
    public string notificationId = null;
    public string notificationToken = null;
    public Dictionary<string, string> tags = new Dictionary<string, string>()
    {
        {"events","True"},
        {"news","True"},
        {"technical","false"},
        { "store","false"}
    };
    public UserInfo userInfo = new UserInfo();

    /// <summary>
    /// Set by the first instance to wake; a later instance does not replace it, and it is cleared
    /// only when that instance is destroyed.
    /// </summary>
    public static UserManager Instance { get; private set; }

    public static event Action<string> SelectShipSetEvent;
    public static event Action<string> ShipSetsChangeEvent;

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
             
    #region SET & GET

    // select shipset by id & get new shipset from server
    public void SelectShipSet(string shipSetId, Action callback)
    {
        // The stored id comes from the server's reply, but the event receives the id that was
        // requested. The stored id is updated before the event fires.
        BackendManager.SelectShipset(shipSetId, ApplicationManager.OnError, (HttpShipset inputShipset) =>
        {
            // change shipset id
            userInfo.currentShipSetId = inputShipset._id;

            // activation event
            if (SelectShipSetEvent != null)
            {
                SelectShipSetEvent(shipSetId);
            }

            if (callback != null)
            {
                callback();
            }
        });
    }

    // get shipsets
    public HttpShipset[] GetShipSets()
    {
        return userInfo.GetShipSets();
    }

    // get current shipset
    public HttpShipset GetCurrentShipSet()
    {
        return GetShipSet(userInfo.currentShipSetId);
    }

    // get shipset by id
    public HttpShipset GetShipSet(string shipSetId)
    {
        return userInfo.GetShipSet(shipSetId);
    }

    // set current shipset
    public void SetCurrentShipset(HttpShipset shipset)
    {
        // Replaces the userInfo entry for the current ship set id with the given ship set.
        userInfo.SetShipset(userInfo.currentShipSetId, shipset);
    }
    #endregion

    public void BuyShipset()
    {
        BackendManager.AddShipset(ApplicationManager.OnError, (HttpShipset inputShipset) => 
        {
            if (ShipSetsChangeEvent != null)
            {
                // Subscribers receive the current ship set id, not an id taken from the returned
                // ship set.
                ShipSetsChangeEvent(userInfo.currentShipSetId);
            }
        });
    }

    /// <summary>
    /// Sells current user ship
    /// </summary>
    public void SellShip(Action callback)
    {
        // callback is invoked without a null check, so it must be non-null here and in BuyShip,
        // SellModule and BuyModule.
        BackendManager.SellShip(ApplicationManager.OnError, (HttpShipset inputShipSet) => 
        {
            callback();
        });
    }

    public void BuyShip(string shipName, Action callback)
    {
        BackendManager.BuyShip(shipName, ApplicationManager.OnNotification, (HttpShipset inputShipSet) =>
        {
            callback();
        });
    }


    /// <summary>
    /// Sells current user slot module.
    /// </summary>
    /// <param name="moduleSlotId">moduleSlotId: Slot ID</param>
    /// <param name="isWeapon">isWeapon: True means it's a weapon; false means this is a subsystem</param>
    public void SellModule(int moduleSlotId, bool isWeapon, Action callback)
    {
        string moduleId = string.Empty;

        // The slot index selects from the current ship set's weapons or its subsystems, so it must
        // lie within that array's range. It is also sent to the backend as a string.
        if (isWeapon == true)
        {
            moduleId = GetCurrentShipSet().weapons[moduleSlotId];
        }
        else
        {
            moduleId = GetCurrentShipSet().subsystems[moduleSlotId];
        }

        BackendManager.SellModule(moduleId, moduleSlotId.ToString(), ApplicationManager.OnError, (HttpShipset inputShipset) =>
        {
            callback();
        });
    }

    public void BuyModule(string moduleId, int moduleSlotId, Action callback)
    {
        BackendManager.BuyModule(moduleId, moduleSlotId.ToString(), ApplicationManager.OnNotification, (HttpShipset inputHttpShipset) =>
        {
            callback();
        });
    }
}
