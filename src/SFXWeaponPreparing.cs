/*
 * Plays a three-part weapon charge sound (start clip, loop, finish clip) plus recharge sounds,
 * driven by animation events that Init subscribes once the local player starts. A start event is
 * skipped while the loop plays. Stopping waits until the loop is playing, holds for minWorksTime,
 * then plays the finish clip and stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SFXWeaponPreparing : MonoBehaviour
{
    public FXWeaponAnimationHandler eventCaster;

    public SFXPlayer startAndFinishPlayer;

    public SFXPlayer loopPlayer;

    public SFXPlayer rechargingPlayer;

    public float minWorksTime;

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
        if (string.IsNullOrEmpty(m_weaponType))
        {
            return;
        }

        eventCaster.startAnimationEvent -= StartPreparing;
        eventCaster.finishAnimationEvent -= StopPreparing;
    }

    public virtual void StartPreparing()
    {
        if (!loopPlayer.audioSource.isPlaying)
        {
            startAndFinishPlayer.Play(0);
            loopPlayer.Play();
        }
    }

    public virtual void StopPreparing()
    {
        if (startAndFinishPlayer.audioSource.isPlaying || loopPlayer.audioSource.isPlaying)
        {
            StartCoroutine(StopProcess());
        }
    }

    public void Recharging(float rechargeTime)
    {
        rechargingPlayer.Play(0);
        // Clip 1 plays 1.5 s before the recharge time runs out, but only if this component still
        // exists.
        Corousync.Wait(rechargeTime - 1.5f, () =>
        {
            if (this != null)
            {
                rechargingPlayer.Play(1);
            }
        });
    }

    private IEnumerator StopProcess(){
        // A finish that arrives before the loop is playing waits here frame by frame, so the
        // finish clip never comes before the loop has started.
        while (!loopPlayer.audioSource.isPlaying)
        {
            yield return null;
        }
        yield return new WaitForSeconds(minWorksTime);
        startAndFinishPlayer.Play(1);
        loopPlayer.Stop();
    }
}
