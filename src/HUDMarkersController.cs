/*
 * Keeps one target marker per space object in the static markers table, keyed by the object's
 * instance ID. Init registers the singleton, reads marker opacity from player prefs and builds
 * markers for objects that already exist. It also subscribes to space-object creation and
 * destruction and to the player radar's locking events; OnDestroy undoes all of this. Radar and
 * hit callbacks look the marker up by ID and ignore objects that have none.
 */
using System.Collections;
using UnityEngine;

public class HUDMarkersController : MonoBehaviour
{
    public CanvasGroup MarkersCanvas;
    public Transform markersContainer;
    public Camera gameCamera;
    public Camera hudCamera;

    public Color friendlyColor;
    public Color unknownColor;
    public Color enemyColor;

    public RectTransform markerTemplate;

    public SFXPlayer lockingAudio;
    public SFXPlayer hitAudio;

    Radar m_radar;

    /// <summary>
    /// The table is static, so it outlives an instance. OnDestroy replaces it only when the
    /// singleton itself goes away.
    /// </summary>
    public static Hashtable markers = new Hashtable();

	#region Instance
	public static HUDMarkersController Instance { get; private set; }
    #endregion

    #region Initialization
    public void Init()
    {
        // The first caller becomes Instance. A later Init keeps the existing one but still
        // subscribes its own handlers.
        if (Instance == null)
        {
            Instance = this;
        }

        MarkersCanvas.alpha = PlayerPrefs.GetFloat("markers-light-intensity", 1.0f);
        
        m_radar = PlayerInput.Instance.spaceShip.GetRadar();
        if (m_radar != null)
        {
            m_radar.TargetLockingStartEvent += MarkerLockingProcessStart;
            m_radar.TargetLockedEvent += MarkerLocked;
            m_radar.TargetLostEvent += MarkerResetLocking;
        }

        SpaceObject.CreateSpaceObjectEvent += CreateMarker;
        SpaceObject.DestroySpaceObjectEvent += DestroyMarker;

        // Markers for objects created before this subscription are built here, since their
        // creation events have already passed.
        foreach (DictionaryEntry item in SpaceObject.spaceObjects)
        {
            CreateMarker(item.Value as SpaceObject);
        }

    }

    #endregion

    #region destroy
    public void OnDestroy()
    {
        DestroyAllMarkers();

        if (Instance == this)
        {
            Instance = null;
            markers = new Hashtable();
        }

        SpaceObject.CreateSpaceObjectEvent -= CreateMarker;
        SpaceObject.DestroySpaceObjectEvent -= DestroyMarker;

        if (m_radar != null)
        {
            m_radar.TargetLockingStartEvent -= MarkerLockingProcessStart;
            m_radar.TargetLockedEvent -= MarkerLocked;
            m_radar.TargetLostEvent -= MarkerResetLocking;
        }
    }
    #endregion


    #region events
    public void CreateMarker(SpaceObject owner)
    {
        // The local player's own object gets no marker unless it is tagged "info".
        if (owner.tag != "info" && owner.networkBehaviour.isLocalPlayer)
            return;

        RectTransform newMarker = Instantiate(markerTemplate);
        newMarker.transform.SetParent(markersContainer);

        newMarker.transform.localScale = markerTemplate.transform.localScale;
        newMarker.transform.localPosition = Vector3.zero;
        newMarker.transform.localRotation = Quaternion.identity;

        var target = newMarker.GetComponent<HUDTargetMarker>();
        target.Init(owner);

        if (owner.alwaysLockedTarget)
        {
            target.Locked();
        }

        // A disabled owner also loses its marker, through the same handler as destruction.
        owner.DisableSpaceObjectEvent += DestroyMarker;

        // Hashtable.Add throws if the ID is already present, so each object must be created only
        // once.
        markers.Add(owner.GetInstanceID(), target);

        // Group 0 is shown as unknown. Any other group is friendly when it matches the local
        // ship's group and hostile otherwise.
        switch (owner.objectGroup)
        {
            case 0:
                target.SetColor(unknownColor);
                break;
            default:
                if (owner.objectGroup == SpaceShipNetworkBehaviour.Local.owner.objectGroup)
                {
                    target.SetColor(friendlyColor);
                }
                else
                {
                    target.SetColor(enemyColor);
                }
                break;
        }
    }

    public void MarkerLockingProcessStart(SpaceObject owner)
    {
        // The Hashtable indexer returns null for an unknown key, so the cast and check also cover
        // objects without a marker.
        var target = markers[owner.GetInstanceID()] as HUDTargetMarker;
        if (target == null)
            return;

        lockingAudio.Play();
        target.Locking();
    }

    public void MarkerLocked(SpaceObject owner)
    {
        var target = markers[owner.GetInstanceID()] as HUDTargetMarker;
        if (target == null)
            return;

        lockingAudio.Stop();
        target.Locked();
    }

    public void MarkerResetLocking(SpaceObject owner)
    {
        if (owner == null)
            return;

        // The locking sound stops even when the object has no marker.
        lockingAudio.Stop();

        var target = markers[owner.GetInstanceID()] as HUDTargetMarker;
        if (target == null)
            return;

        target.ResetLock();
    }

    public void HitMarker(SpaceObject owner)
    {
        if (owner == null)
            return;

        var target = markers[owner.GetInstanceID()] as HUDTargetMarker;
        if (target == null)
            return;

        hitAudio.Play();
        target.Hit();
    }

    public void DestroyMarker()
    {
        DestroyAllMarkers();
    }

    public void DestroyMarker(SpaceObject owner)
    {
        // Unsubscribing first means a later disable event for this owner no longer reaches this
        // handler.
        owner.DisableSpaceObjectEvent -= DestroyMarker;

        var target = markers[owner.GetInstanceID()] as HUDTargetMarker;
        if (target == null)
            return;

        markers.Remove(owner.GetInstanceID());
        target.Delete();
    }

    public void DestroyAllMarkers()
    {
        foreach (DictionaryEntry item in markers)
        {
            var value = item.Value as HUDTargetMarker;
            value.Delete();
        }
    }
    #endregion
}
