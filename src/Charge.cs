/*
 * Pooled projectile behaviour. StartCharge activates it, records the start point, owner and
 * optional target, calls the OnChargeStart hook, and starts a timer that returns it to the pool
 * after timeLife seconds. CheckCollision, called by subclasses, raycasts ahead. A hit goes to Hit,
 * which calls the OnHit hook, spawns an impact effect when on screen, reports to the owner's
 * network behaviour and shows HUD feedback.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Charge : MonoBehaviour
{
  public float damage;
  public float chargeSpeed;
  public float timeLife;
  public string[] metalHitFxs;
  public string[] groundHitFxs;

  public SpaceShipFighter owner;
  public NetworkIdentity target;
  public bool local;
  public bool useTraceHide;
  protected SpaceShipNetworkBehaviour networkOwner;
  protected Transform m_startPoint;
  protected Coroutine lifecycle;

  public Vector3 WorldSpeed
  {
    get
    {
      return transform.TransformDirection(Vector3.forward * chargeSpeed);
    }
  }

  public void ShowTrace(bool show)
  {
    var traceRenderers = GetComponentsInChildren<MeshRenderer>();

    foreach (var traceRenderer in traceRenderers)
      traceRenderer.enabled = show;
  }

  public void StartCharge(Transform startPoint, SpaceShipFighter inputOwner)
  {
    StartCharge(startPoint, null, inputOwner);
  }

  public void StartCharge(Transform startPoint, NetworkIdentity inputTarget, SpaceShipFighter inputOwner)
  {
    gameObject.SetActive(true);

    // A null start point or owner keeps the value from this pooled object's previous use; target,
    // by contrast, is reset every time.
    if (startPoint != null)
    {
      m_startPoint = startPoint;
    }

    if (inputOwner != null)
    {
      owner = inputOwner;
    }

    target = null;
    if (inputTarget != null)
    {
      target = inputTarget;
    }

    OnChargeStart(m_startPoint, inputTarget);

    // After timeLife seconds the charge returns itself to the pool, unless CompleteUsing ran
    // earlier and stopped this coroutine.
    lifecycle = StartCoroutine(Corousync.WaitProcess(timeLife, null, () =>
    {
      CompleteUsing();
    }));
  }


  public virtual void CheckCollision()
  {
    if (owner == null)
      return;

    // Only the local player's shots, or AI shots on the server, test for hits.
    if (owner.networkBehaviour.isLocalPlayer || (owner.objectType == ResourceBuildManager.BuildType.ai && owner.networkBehaviour.isServer))
    {
      RaycastHit hit;
      // The ray reaches twice this frame's travel; for example, speed 100 at 0.02 s gives 4 units.
      // Layer mask 768 limits what it can hit. Colliders with the "system" material and the owner
      // itself are skipped; Unity names instanced physics materials with an " (Instance)" suffix.
      if (Physics.Raycast(transform.position, WorldSpeed.normalized, out hit, WorldSpeed.magnitude * Time.deltaTime * 2f, 768) &&
        hit.collider.material.name != "system (Instance)" && hit.transform.GetHashCode() != owner.transform.GetHashCode())
      {
        Hit(hit);
      }
    }
  }

  public void Hit(RaycastHit hit)
  {
    if (owner == null)
      return;

    // Looked up before OnHit, so subclass hooks can send commands through it.
    networkOwner = owner.GetComponent<SpaceShipNetworkBehaviour>();

    OnHit(hit);
    bool onScreen = Utilities.ObjectInScreen(hit.point, 500);
    Vector3 FXHitLocalPosition = Vector3.zero;
    Quaternion FXHitLocalRotation = Quaternion.identity;
    GameObject FXHit = null;
    int hitFxIndex = 0;

    // Off-screen hits spawn no effect and report zero position, identity rotation and index 0.
    if (onScreen)
    {
      switch (hit.collider.material.name)
      {
        case "metal (Instance)":
          hitFxIndex = Random.Range(0, metalHitFxs.Length); 
          FXHit = ResourceLoader.Instance.Load(metalHitFxs[hitFxIndex], true);
          break;
        case "ground (Instance)":
          hitFxIndex = Random.Range(0, groundHitFxs.Length);
          FXHit = ResourceLoader.Instance.Load(groundHitFxs[hitFxIndex], true);
          break;
        default:
          // Any other material uses the ground effects.
          hitFxIndex = Random.Range(0, groundHitFxs.Length);
          FXHit = ResourceLoader.Instance.Load(groundHitFxs[hitFxIndex], true);
          break;
      }

      FXHit.transform.position = hit.point;
      FXHit.transform.rotation = Quaternion.LookRotation(hit.normal);
      // Parented to the hit object so that it follows it; CallCmdHit receives this pose relative
      // to that object.
      FXHit.transform.SetParent(hit.transform);
      FXHitLocalPosition = FXHit.transform.localPosition;
      FXHitLocalRotation = FXHit.transform.localRotation;
      FXHit.GetComponent<MonoBehaviour>().StartCoroutine(Corousync.WaitProcess(3, null, () =>
        {
          ResourceLoader.Instance.PutReusableInPool(FXHit);
        }));
    }

    var hitIdentity = hit.transform.GetComponent<NetworkIdentity>();
    if(networkOwner != null)
    {
      if(hitIdentity != null)
      {
        networkOwner.CallCmdHit(hitIdentity.netId, FXHitLocalPosition, FXHitLocalRotation, hit.collider.material.name, hitFxIndex);
      }
      else
      {
        // A default NetworkInstanceId is sent when the hit object has no NetworkIdentity.
        networkOwner.CallCmdHit(new NetworkInstanceId(), FXHitLocalPosition, FXHitLocalRotation, hit.collider.material.name, hitFxIndex);
      }
    }

    SpaceObject so = hit.transform.GetComponent<SpaceObject>();
    if (so != null && HUDMarkersController.Instance)
    {
      HUDMarkersController.Instance.HitMarker(so);
      if (HUDCounter.Instance)
        HUDCounter.Instance.CreateText(so.transform, (int)damage, Color.white);
    }
  }

  public virtual void CompleteUsing()
  {
    ResourceLoader.Instance.PutReusableInPool(gameObject);

    if (lifecycle != null)
    {
      StopCoroutine(lifecycle);
      lifecycle = null;
    }
  }
    
  public virtual void OnHit(RaycastHit hit)
  {
  }
    
  public virtual void OnChargeStart(Transform startPoint, NetworkIdentity inputTarget)
  {
  }
}
