/*
 * Runs a two-stage camera shot. Show places the camera 1000 units from position and aims the
 * handheld and zoom cameras at the local ship. The coroutine then waits until the local ship
 * reference goes null and switches to the object resolved from attackArgs, if there is one. Hide
 * cancels the sequence and clears both targets. Only Init sets Instance, so the first caller keeps
 * it until it is destroyed.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.Cameras;

public class HandheldCameraController : MonoBehaviour
{
    public HandHeldCam hhCam;
    public TargetFieldOfView fovCam;
    Transform attacker;
    
    public static HandheldCameraController Instance { get; private set; }
    
    
    public void Init()
    {
        if(Instance == null)
            Instance = this;
    }

    public void OnDestroy(){
    
        if(Instance == this)
            Instance = null;
    }
    
    /// <summary>
    /// The try swallows any failure to resolve the attacker, such as FindLocalObject returning null
    /// so .transform throws. When that happens, no attacker is tracked, and the finally block
    /// still places the camera.
    /// </summary>
    public void Show(Vector3 position, Vector3 direction, AttackArgs attackArgs){
            try
            {
                attacker = ClientScene.FindLocalObject(attackArgs.attacker).transform;
            }
            catch
            {
                attacker = null;
            }
            finally
            {
                // Random.rotation turns the scaled direction any way at all, so the camera lands
                // 1000 units from position in a random direction.
                transform.position = position + Random.rotation * ((direction.normalized) * 1000);
                hhCam.GetComponent<Camera>().fieldOfView = 60;
                hhCam.SetTarget(SpaceShipNetworkBehaviour.Local.transform);
                fovCam.SetTarget(SpaceShipNetworkBehaviour.Local.transform);
                fovCam.gameObject.SetActive(true);
                
                StartCoroutine(TrackProcess());
            }
        }

    public void Hide(){

        if (this == null)
            return;

        StopAllCoroutines();
        
        hhCam.m_Target = null;
        fovCam.m_Target = null;
        
        fovCam.gameObject.SetActive(false);
    }
    
     System.Collections.IEnumerator TrackProcess(){
     
        fovCam.m_ZoomAmountMultiplier = 10;

        // Polls once per frame until the local ship reference is cleared; while it stays set, the
        // shot stays on the local ship.
        while(SpaceShipNetworkBehaviour.Local != null)
            yield return null;
            
        hhCam.enabled = false;
        if(attacker != null)
            fovCam.SetTarget(attacker);
        yield return new WaitForSeconds(1.5f);

        hhCam.enabled = true;
        if(attacker != null)
        {
            hhCam.SetTarget(attacker);
            // After 1.5 seconds the camera jumps 25 units ahead of and above the resolved object,
            // measured along that object's own axes.
            transform.position = attacker.transform.position + attacker.transform.forward*25 + attacker.transform.up*25;
        }

        yield return new WaitForSeconds(2f);

        fovCam.m_ZoomAmountMultiplier = 15;
    }
}
