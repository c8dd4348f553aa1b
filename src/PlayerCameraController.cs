/*
 * Chases the player ship with the camera in Update. Position and rotation blend at rates taken
 * from the current view mode, and that mode also sets the offset, horizon locking and cockpit
 * visibility. Init must run first: it stores the ship, reads the auto-horizon preference, fetches
 * the ship's view-mode list and applies the saved mode index. Changing mode notifies
 * OnViewModeChangeEvent and shows, hides or creates the cockpit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class PlayerCameraController : MonoBehaviour {

	public static PlayerCameraController Instance;

    public Action<PlayerCameraViewMode> OnViewModeChangeEvent;


    [SerializeField] private List<PlayerCameraViewMode> viewModes;
    [SerializeField] private PlayerCameraViewMode currentViewMode;

    [SerializeField] private CockpitController cockpit;
    [SerializeField] private Transform cockpitTransformRoot;

    public HUDControlCursor cursor;
    public HUDController hudController;
    public HUDMarkersController hudMarkers;

    private bool autoHorizon;
    private SpaceShipFighter currentShip;
        
    void Awake()
    {
        Instance = this;
    }

    public void Init (SpaceShipFighter ship){
        currentShip = ship;

        cursor.Init();
        hudController.Init();
        autoHorizon = PlayerPrefs.GetInt("auto-horizon", 1)== 1;
        viewModes = currentShip.GetCameraViewModes();
        // The saved value is used as an index into the ship's list, so it must be below that
        // list's count.
        ChangeViewMode(GraphicsUtilities.CurrentCameraViewMode);
    }

	void Update () 
    {
        if (currentShip != null)
        {
            // The lag points opposite the velocity at a tenth of its size, with the vertical part
            // reduced further: velocity (0, 10, 50) gives (0, -0.7, -5).
            Vector3 lagOffset = -currentShip.spaceShipPhysicalBasedModel.rigidBody.velocity * 0.1f;
            lagOffset.y *= 0.7f;
            // Eases toward the lag at the mode's move rate; only the moveOutside translation adds
            // it.
            m_smoothedSpeed = Vector3.Lerp(m_smoothedSpeed, lagOffset, currentViewMode.GetCameraMoveSmooth() * Time.deltaTime);
           
            transform.position = CalculateCameraMove(currentShip.transform);
            if (autoHorizon && !currentViewMode.GetForceDisableAutohorizon())
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(Quaternion.LookRotation(currentShip.transform.forward, Vector3.up).eulerAngles), currentViewMode.GetCameraRotateSmooth() * Time.deltaTime);
            }
            else
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, currentShip.transform.rotation, currentViewMode.GetCameraRotateSmooth() * Time.deltaTime);
            }

            // Sets a global noise level from forward speed: a local z velocity of 250 gives 1.
            FXGlobalNoiseIntensityController.throttle = currentShip.spaceShipPhysicalBasedModel.GetLocalVelocity().z * 0.004f;
        }
	}

    public Vector3 CalculateCameraMove(Transform currentShip)
    {
        switch (currentViewMode.GetTranslationType())
        {
            case PlayerCameraTranslationType.moveOutside:
                // Adds to the ship's position the lag, the mode's y along ship up and the mode's z
                // along ship forward; the mode's x plays no part.
                return currentShip.transform.position + m_smoothedSpeed + currentShip.transform.up * currentViewMode.GetCameraPosition().y + currentShip.transform.forward * currentViewMode.GetCameraPosition().z;
            case PlayerCameraTranslationType.lockMove:
                return currentShip.transform.position;         
            default:
                return currentShip.transform.position;
        }
    }

    private int GetCurrentViewModeIndex()
    {
        int i = 0;

        foreach (PlayerCameraViewMode m in viewModes)
        {
            // Compares by reference; if the current mode is not in the list, the loop ends at
            // Count, which ToggleViewMode wraps to 0.
            if (m == currentViewMode) break;
            i++;
        }

        return i;
    }

    public void ToggleViewMode()
    {
        int viewIndex = GetCurrentViewModeIndex();
        viewIndex++;

        if (viewIndex >= viewModes.Count)
        {
            viewIndex = 0;
        }

        ChangeViewMode(viewIndex);
    }

    public PlayerCameraViewMode GetCurrentViewMode()
    {
        return currentViewMode;
    }

    public void ChangeViewMode(int mode = 0)
    {
        // Throws ArgumentOutOfRangeException when mode is outside the list.
        currentViewMode = viewModes[mode];

        if (OnViewModeChangeEvent != null)
        {
            OnViewModeChangeEvent(currentViewMode);
        }   

        // An existing cockpit is only shown or hidden; a new one is created only when none exists
        // and the new mode shows one, using that mode's name.
        if (cockpit != null)
        {
            Utilities.SetActiveFast(cockpit.gameObject, currentViewMode.GetShowCockpit());
        }
        else if(currentViewMode.GetShowCockpit())
        {
            CreateCockpit(currentViewMode.GetCockpitName());
        }
    }

    public void CreateCockpit(string cockpitName)
    {
        if (cockpit != null)
        {
            return;
        }

        var cockpitPrefab = Resources.Load<GameObject>("cockpits/" + cockpitName);

        if (cockpitPrefab == null)
        {
            Debug.LogError("no cockpit with name: " + cockpitName);
            return;
        }

        GameObject cockpitObject = GameObject.Instantiate(cockpitPrefab.gameObject, cockpitTransformRoot.transform);
        cockpitObject.transform.SetParent(cockpitTransformRoot);
        // Sets the world position to the origin, not a local zero relative to
        // cockpitTransformRoot.
        cockpitObject.transform.position = Vector3.zero;
        cockpit = cockpitObject.GetComponent<CockpitController>();
    }
}
