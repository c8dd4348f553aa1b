/*
 * Feeds the ship's Animator a smoothed Speed value from throttle and forsage, and a Weapon flag
 * from whether the fighter's weapon is on target. Start wires the weapon audio and particles into
 * the animator's special-weapon state. In the main menu the component disables itself. Elsewhere
 * it waits for the local ship and destroys itself unless this ship is the local one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SpaceShipAnimations : MonoBehaviour
{
    [SerializeField] Animator shipAnimator;
    [SerializeField] SpaceShip shpaceShip;

    SpaceShipFighter fighterShip;

    [Header("Speed state")]
    [SerializeField] float mChangeSpeed = 0.1f;
    [Header("Weapon state")]
    [SerializeField] AudioSource shipWeaponAudioSource;
    [SerializeField] ParticleSystem shipWeaponParticleSystem;

    float mSpeedValue;
    float mSpeedValueRef;
    bool mWeaponValue;

    void Start ()
    {
        fighterShip = shpaceShip as SpaceShipFighter;
        SetSpeed(0);

        ShipSpecialWeaponAnimationState behaviour = null;
        behaviour = shipAnimator.GetBehaviour<ShipSpecialWeaponAnimationState>();
        if (behaviour != null)
        {
            behaviour.audioSource = shipWeaponAudioSource;
            behaviour.particleSystem = shipWeaponParticleSystem;
        }
        if (Utilities.IsMainMenu())
        {
            enabled = false;
            return;
        }
        StartCoroutine(CheckOwner());       
    }

    IEnumerator CheckOwner(){
    
        while(SpaceShipNetworkBehaviour.Local == null || SpaceShipNetworkBehaviour.Local.owner == null)
            yield return null;
            
        if (SpaceShipNetworkBehaviour.Local.owner != fighterShip || Utilities.IsMainMenu())
        {
            Destroy(this);
        }    
    }

    void Update()
    {
        bool isForsage = shpaceShip.GetForsage();
        // The target is 1 during forsage, otherwise throttle minus 1, so throttle 0.5 gives -0.5
        // and full throttle without forsage sits at 0. SmoothDamp with mChangeSpeed 0.1 gets there
        // in roughly that many seconds.
        mSpeedValue = Mathf.SmoothDamp(mSpeedValue, isForsage ? 1 : (shpaceShip.GetThrottle() - 1), ref mSpeedValueRef, mChangeSpeed);
        SetSpeed(mSpeedValue);

        if (fighterShip == null)
            return;

        SetWeapon(fighterShip.IsWeaponOnTargets());
    }

    public void SetSpeed(float speed)
    {
        mSpeedValue = speed;
        if(shipAnimator != null)
            shipAnimator.SetFloat("Speed", mSpeedValue);
    }

    public void SetWeapon(bool isOn)
    {
        if (mWeaponValue != isOn)
        {
            if (shipAnimator != null)
                shipAnimator.SetBool("Weapon", isOn);

            mWeaponValue = isOn;
        }
    }
}
