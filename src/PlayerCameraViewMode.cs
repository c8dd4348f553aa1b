/*
 * Holds one camera view mode as an asset: the camera offset, blend rates, cockpit name and
 * visibility flags that the player camera reads through getters. The constructor gives new assets
 * defaults such as move rate 7 and rotate rate 5; values serialized in an asset replace them on
 * load.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Camera/Ship camera view mode", order = 1)]
public partial class PlayerCameraViewMode : ScriptableObject {

    public PlayerCameraViewMode()
    {
        this.cameraPosition = Vector3.zero;
        this.cockpitMeshName = "defaultCockpit";
        this.moveSmoothSpeed = 7;
        this.rotateSmoothSpeed = 5;
        this.showShip = true;
        this.showCockpit = true;
    }

    [SerializeField] string cockpitMeshName;
    [SerializeField] PlayerCameraTranslationType moveType;
    [SerializeField] float moveSmoothSpeed;
    [SerializeField] float rotateSmoothSpeed;
    [SerializeField] bool forceDisableAutoHorizon;
    [SerializeField] bool showShip;
    [SerializeField] bool showCockpit;

    public Vector3 GetCameraPosition()
    {
        return this.cameraPosition;
    }

    public float GetCameraMoveSmooth()
    {
        // The player camera multiplies this by deltaTime as a Lerp factor, so 7 at 60 frames per
        // second closes about 12% of the gap each frame.
        return this.moveSmoothSpeed;
    }

    public float GetCameraRotateSmooth()
    {
        return this.rotateSmoothSpeed;
    }

    public bool GetShowShipMode()
    {
        return this.showShip;
    }

    public bool GetShowCockpit()
    {
        return this.showCockpit;
    }

    public bool GetForceDisableAutohorizon()
    {
        return this.forceDisableAutoHorizon;
    }

    public string GetCockpitName()
    {
        return this.cockpitMeshName;
    }

    public PlayerCameraTranslationType GetTranslationType()
    {
        return this.moveType;
    }
}
