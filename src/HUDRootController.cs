/*
 * Feeds the player ship's state into the HUD gauges and labels. Init sets each circular gauge's
 * maxValue and subscribes to the ship's disable event. UpdateHUDData then runs every frame, giving
 * the gauges fractions and the labels whole numbers. When the ship is disabled, the markers
 * controller and the whole HUD root are destroyed.
 */
using System;
using UnityEngine;

public class HUDRootController : MonoBehaviour
{
    public HUDCircleProgress    shield;
    public HUDCircleProgress    structure;
    public HUDCircleProgress    fuel;
    public HUDCircleProgress    throttle;
    public HUDText      currentCharge;
    public HUDText      chargeLeft;
    public HUDText      speed;
    
    public void Init()
    {
        Debug.LogFormat("{0} {1} - {2}: initialization", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, this.name);

        shield.maxValue = PlayerInput.Instance.spaceShip.shieldCapacity;
        structure.maxValue = PlayerInput.Instance.spaceShip.hullArmor;
        // A forsagePower of 0.5 makes the throttle scale 150 instead of 100.
        throttle.maxValue = (1f + PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.forsagePower) * 100.0f;
        fuel.maxValue = 100.0f;

        currentCharge.SetText(PlayerInput.Instance.spaceShip.GetCurrentChargeCount().ToString());
        PlayerInput.Instance.spaceShip.DisableSpaceObjectEvent += OnSpaceShipDisable;

        UpdateHUDData();
    }
    
    public void UpdateHUDData()
    {
        // Shield and hull are passed as fractions of their capacity; 300 of 600 gives 0.5.
        var value = PlayerInput.Instance.spaceShip.currentShieldCapacity / PlayerInput.Instance.spaceShip.shieldCapacity;
        shield.SetValue(value);

        value = PlayerInput.Instance.spaceShip.currentHullArmor / PlayerInput.Instance.spaceShip.hullArmor;
        structure.SetValue(value);

		throttle.SetValue(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.throttle);
        fuel.SetValue(PlayerInput.Instance.spaceShip.GetFuelTankFilling());

        // The forward local speed is cast to int, which truncates toward zero: 12.9 shows 12 and
        // -3.7 shows -3.
        speed.SetText(((int)PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.GetLocalVelocity().z).ToString());

        currentCharge.SetText(PlayerInput.Instance.spaceShip.GetCurrentChargeCount().ToString());
    }
    

    void Start()
    {
        Init();
    }

    void Update()
    {
        UpdateHUDData();
    }

    public void OnSpaceShipDisable(SpaceObject disabledSpaceObject)
    {
        ((SpaceShip)disabledSpaceObject).DisableSpaceObjectEvent -= OnSpaceShipDisable;

        Destroy(HUDMarkersController.Instance.gameObject);
        Destroy(this.transform.root.gameObject);
    }
}
