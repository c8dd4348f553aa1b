/*
 * Hides the listed objects when the weapon fires and shows them again once recharging is over,
 * driven by the event caster's shoot and recharge events.
 */
using System.Collections.Generic;
using UnityEngine;

public class SFXWeaponVisualReloader : MonoBehaviour
{
    [SerializeField]
    private FXWeaponAnimationHandler eventCaster;

    [SerializeField]
    private List<GameObject> hideObjects;

    [SerializeField]
    private bool showObjectsOnStart = true;

    private void Start(){
        eventCaster.shootAnimationEvent   += Shoot;
        eventCaster.rechargingAnimationEvent += Reloaded;
        
        if(showObjectsOnStart){
            StateObjects(true);
        }
    }

    private void OnDestroy(){
        eventCaster.shootAnimationEvent   -= Shoot;
        eventCaster.rechargingAnimationEvent  -= Reloaded;
    }

    private void Shoot()
    {
        StateObjects(false);
    }
    
    public void Reloaded(float rechargingTime)
    {
        // The objects reappear after rechargingTime seconds; the null check skips this if the
        // component was destroyed during the wait.
        Corousync.Wait(rechargingTime, () =>
        {
            if (this != null)
            {
                StateObjects(true);
            }
        });
    }

    private void StateObjects(bool status){
        foreach(GameObject g in hideObjects){
            g.SetActiveFast(status);
        }
    }
}
