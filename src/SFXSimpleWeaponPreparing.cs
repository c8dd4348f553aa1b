/*
 * Plays weapon charge-up and recharge sounds in response to animation events. Awake waits for the
 * local player start event, after which Init records the weapon type name and subscribes to the
 * event caster. A start event plays the start sound unless it is already playing, a finish event
 * stops it after minWorksTime, and a recharge event plays two clips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SFXSimpleWeaponPreparing : MonoBehaviour
{
    public FXWeaponAnimationHandler eventCaster;

    public SFXPlayer startPlayer;

    public SFXPlayer rechargingPlayer;

    public float minWorksTime;

    public static Hashtable sfxs = new Hashtable();

    private string m_weaponType;

    public void Awake()
    {
        SpaceShipNetworkBehaviour.StartLocalPlayerEvent += Init;
    }

    public void Init()
    {
        m_weaponType = eventCaster.weapon.GetType().Name;
        eventCaster.rechargingAnimationEvent += Recharging;
        eventCaster.startAnimationEvent += StartPreparing;
        eventCaster.finishAnimationEvent += StopPreparing;
    }

    public void OnDestroy()
    {
        SpaceShipNetworkBehaviour.StartLocalPlayerEvent -= Init;
        eventCaster.rechargingAnimationEvent -= Recharging;
        // An empty type means Init never ran, so start and finish were never subscribed.
        if (string.IsNullOrEmpty(m_weaponType))
        {
            return;
        }

        if (sfxs.Contains(m_weaponType))
        {
            sfxs.Remove(m_weaponType);
        }

        // Init attached start and finish on every weapon, so they are detached on every one.
        eventCaster.startAnimationEvent -= StartPreparing;
        eventCaster.finishAnimationEvent -= StopPreparing;
    }

    public virtual void StartPreparing()
    {
        if (!startPlayer.audioSource.isPlaying)
        {
            startPlayer.Play();
        }
    }

    public virtual void StopPreparing()
    {
        if (startPlayer.audioSource.isPlaying)
        {
            StartCoroutine(StopProcess());
        }
    }

    /// <summary>
    /// Plays clip 0 now and clip 1 1.5 s before the recharge ends; a 4 s recharge plays it at 2.5
    /// s. The null check skips clip 1 if this component was destroyed in the meantime.
    /// </summary>
    public void Recharging(float rechargeTime)
    {
        rechargingPlayer.Play(0);
        Corousync.Wait(rechargeTime - 1.5f, () =>
        {
            if (this != null)
            {
                rechargingPlayer.Play(1);
            }
        });
    }

    private IEnumerator StopProcess(){
        yield return new WaitForSeconds(minWorksTime);
        startPlayer.Stop();
    }
}
