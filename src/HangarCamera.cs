/*
 * Steers the hangar camera rig toward target values each frame. The root object eases to
 * rootPosition and rootRotation, a container child eases to an orbit rotation, and a distance
 * child eases to targetDistance. The public view methods do not move transforms. They write those
 * targets and retarget the handheld and field-of-view helpers, so a view switch blends over
 * several frames. The orbit rotation applies only while m_useCameraOrbit is set; otherwise the
 * container eases back to identity.
 */
using UnityEngine;
using UnityStandardAssets.Cameras;

public partial class HangarCamera : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this, so Instance points to the last rig that woke.
    /// </summary>
    public static HangarCamera Instance;

    public HandHeldCam handheldController;
    public TargetFieldOfView targetFieldOfView;
    public GameObject cameraDistance;
    public GameObject cameraContainer;
    public GameObject defaultTargetPoint;
    public float speed = 0;
    /// <summary>
    /// Scales both the container and the distance blending; at 0, the default, those children never
    /// move, because the interpolation factor stays 0.
    /// </summary>
    public float smooth = 0;
    public float xMaxAngle = 0;
    public float xMinAngle;
    public float rootSmooth;
    public UICameraLookPoint[] lookPoints;

    private bool m_useCameraOrbit = false;
    
    void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        DefaultCamera();
    }

    public void Update()
    {
        CameraUpdate(Time.deltaTime);
    }

    public void Init()
    {
        // Seeds the orbit target from the container's current pose, so later CameraRotate deltas
        // build on it.
        targetRotation = cameraContainer.transform.localRotation.eulerAngles;
        targetFieldOfView.requiredFOV = 25;
    }

    public void CameraUpdate(float delta)
    {
        Vector3 containerRotation = Vector3.zero;

        if (m_useCameraOrbit)
        {
            containerRotation = targetRotation;
        }

        // Each factor is delta times a rate. With delta 0.02 and smooth 5 the factor is 0.1, which
        // closes a tenth of the remaining gap each frame. A factor of 1 or more snaps, since Lerp
        // and Slerp clamp t.
        cameraContainer.transform.localRotation = Quaternion.Slerp(cameraContainer.transform.localRotation, Quaternion.Euler(containerRotation), delta * smooth);
        cameraDistance.transform.localPosition = Vector3.Lerp(cameraDistance.transform.localPosition, targetDistance, delta * smooth);
        
        transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(rootRotation), delta * rootSmooth);
        transform.localPosition = Vector3.Lerp(transform.localPosition, rootPosition, delta * rootSmooth);
    }

    public void CameraRotate(Vector3 rotateValue)
    {
        targetRotation = targetRotation + rotateValue * speed;
        // Only pitch is clamped, and yaw accumulates freely. For example, speed 2, target x 10 and
        // input x 30 give 70, which is clamped to xMaxAngle if that is 60.
        targetRotation.x = Mathf.Clamp(targetRotation.x, xMinAngle, xMaxAngle);
    }

    public void SetCameraRotation(Vector3 rotationValue)
    {
        targetRotation = rotationValue;
        targetRotation.x = Mathf.Clamp(targetRotation.x, xMinAngle, xMaxAngle);
    }

    public void SetCameraDistance(float distanceValue)
    {   
       // Keeps the x and y of the current distance target and replaces only z; the values passed
       // in this class are negative, such as -16.5 or -1.
       SetCameraDistance(new Vector3(targetDistance.x, targetDistance.y, distanceValue));   
    }

    public void SetCameraDistance(Vector3 distanceValue)
    {     
        targetDistance = distanceValue;
    }

    public void SetRootPosition( Vector3 positionValue)
    {
        rootPosition = positionValue;
    }

    public Vector3 GetDefaultPosition()
    {
        return HangarShipBuilder.getShipMountingPoint.position;
    }

    public void SetRootRotation(Vector3 rotationValue)
    {
        rootRotation = rotationValue;
    }

    public void ActiveShipCameraOrbit()
    {
        ActiveShipCameraOrbit(-16.5f);
    }

    public void ActiveShipCameraOrbit(float distance)
    {
        // The mount's rotation becomes the root rotation, so the orbit angles are relative to the
        // ship's facing.
        ActiveShipCameraOrbit(HangarShipBuilder.getShipMountingPoint.position, HangarShipBuilder.getShipMountingPoint.rotation.eulerAngles, distance);
    }

    public void ActiveShipCameraOrbit(Vector3 position, Vector3 rotation, float distance, float zoomMultiplier = 1.2f)
    {
        m_useCameraOrbit = true;
        SetCameraDistance(distance);
        handheldController.SetTarget(defaultTargetPoint.transform);
        targetFieldOfView.SetTarget(HangarShipBuilder.getShipMountingPoint);
        targetFieldOfView.m_ZoomAmountMultiplier = zoomMultiplier;
        SetRootPosition(position);
        SetRootRotation(rotation);
        SetCameraRotation(Vector3.zero);
    }

    public void ActiveModulesCameraOrbit()
    {
        ActiveModulesCameraOrbit(-15);
    }

    public void ActiveModulesCameraOrbit(float distance)
    {
        m_useCameraOrbit = true;
        SetCameraDistance(distance);
        handheldController.SetTarget(defaultTargetPoint.transform);
        targetFieldOfView.m_ZoomAmountMultiplier = 1f;
        targetFieldOfView.SetTarget(HangarShipBuilder.getShipMountingPoint);
        SetRootPosition(HangarShipBuilder.getShipMountingPoint.position);
        SetRootRotation(HangarShipBuilder.getShipMountingPoint.rotation.eulerAngles);
        // Starts the orbit at the world rotation of lookPoints[2], used here as a local orbit
        // angle, so the array needs at least three entries.
        SetCameraRotation(lookPoints[2].transform.rotation.eulerAngles);
    }

    public void ActiveWeaponCameraOrbit(int slotId, float distance)
    {
        m_useCameraOrbit = true;
        Transform weaponTransform = HangarShipBuilder.loadedShip.weaponMountingPoints[slotId];

        handheldController.SetTarget(defaultTargetPoint.transform);
        targetFieldOfView.SetTarget(weaponTransform);
        targetFieldOfView.m_ZoomAmountMultiplier = 1.6f;

        Vector3 weaponRotation = Vector3.zero;
        // The offsets use world forward and up rather than the mount's axes, so the point does not
        // depend on how the mount is rotated.
        Vector3 weaponPosition = weaponTransform.position + (Vector3.forward * 0.2f) + (Vector3.up * 0.5f);

        SetRootPosition(weaponPosition);
        SetCameraRotation(weaponRotation);
        SetRootRotation(Vector3.zero);
        SetCameraDistance(distance);
    }

    public void OnMenuStateSwitch(UIMenuController.MenuState state)
    {
        // Every state drops orbiting first; only shipViewer turns it back on, through
        // ActiveShipCameraOrbit.
        m_useCameraOrbit = false;

        switch (state)
        {
            case UIMenuController.MenuState.shipyard:
                handheldController.SetTarget(HangarManager.Instance.hangarShipManager.shipMountingPoint.transform);  
                break;
            case UIMenuController.MenuState.shipViewer:
                ActiveShipCameraOrbit(-14);
                break;
            case UIMenuController.MenuState.weaponViewer:
                break;
            case UIMenuController.MenuState.unknown:
                break;
            default:
                handheldController.SetTarget(defaultTargetPoint.transform);
                break;
        }

        // The first look point whose widgetType flags share a bit with state wins. It overrides
        // the root pose, distance and orbit angle set in the switch above, while the orbit flag
        // keeps its value.
        foreach (UICameraLookPoint l in lookPoints)
        {
            if ((l.widgetType & state) != 0)
            {
                SetCameraDistance(-1);
                SetCameraRotation(Vector3.zero);
                SetRootPosition(l.transform.position);
                SetRootRotation(l.transform.rotation.eulerAngles);
                break;
            }
        }
    }

    public void DefaultCamera()
    {
        m_useCameraOrbit = false;
        targetFieldOfView.requiredFOV = 25;
        handheldController.SetTarget(defaultTargetPoint.transform);
        targetFieldOfView.SetTarget(null);
        targetFieldOfView.m_ZoomAmountMultiplier = 1.5f;
        SetCameraDistance(-1);
        SetCameraRotation(Vector3.zero);
        // Index 1 is the default pose, 2 the ships view and 3 the ship sets view, so these methods
        // need at least four look points.
        SetRootPosition(lookPoints[1].transform.position);
        SetRootRotation(lookPoints[1].transform.rotation.eulerAngles);
    }

    public void ShipsetsCamera()
    {
        m_useCameraOrbit = false;
        handheldController.SetTarget(HangarShipBuilder.getShipMountingPoint);
        targetFieldOfView.SetTarget(HangarShipBuilder.getShipMountingPoint);
        targetFieldOfView.m_ZoomAmountMultiplier = 1.5f;
        SetCameraDistance(-1);
        SetCameraRotation(Vector3.zero);
        SetRootPosition(lookPoints[3].transform.position);
        SetRootRotation(lookPoints[3].transform.rotation.eulerAngles);
    }

    public void ShipsCamera()
    {
        m_useCameraOrbit = false;
        handheldController.SetTarget(HangarShipBuilder.getShipMountingPoint);
        targetFieldOfView.SetTarget(HangarShipBuilder.getShipMountingPoint);
        targetFieldOfView.m_ZoomAmountMultiplier = 1.5f;
        SetCameraDistance(-1);
        SetCameraRotation(Vector3.zero);
        SetRootPosition(lookPoints[2].transform.position);
        SetRootRotation(lookPoints[2].transform.rotation.eulerAngles);
    }

    public void OnWeaponSelect(int slotId)
    {
        Transform weaponTransform = HangarShipBuilder.loadedShip.weaponMountingPoints[slotId];
        // Slots other than 0 and 1 use this default angle. It feeds the root rotation, not the
        // orbit rotation.
        Vector3 rootRotationValue = new Vector3(85, 55, 0);
        Vector3 rootPositionValue = weaponTransform.position + (Vector3.forward * 1.0f) + (Vector3.up * 0.5f);
        float distance = -5f;

        switch (slotId)
        {
            case 0: rootRotationValue = new Vector3(25, 145, 0);
                break;
            case 1: rootRotationValue = new Vector3(15, -130, 0);
                break;
        }

        // With orbiting off, the container eases back to zero rotation and the root pose alone
        // frames the weapon.
        m_useCameraOrbit = false;
        handheldController.SetTarget(weaponTransform);
        targetFieldOfView.SetTarget(weaponTransform);
        targetFieldOfView.m_ZoomAmountMultiplier = 1.5f;

        SetRootPosition(rootPositionValue);
        SetRootRotation(rootRotationValue);
        SetCameraDistance(distance);
}
}
