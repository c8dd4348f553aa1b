namespace UnityStandardAssets.Cameras
{
    /// <summary>
    /// The hangar and death camera: a LookatTarget on the GameObject of the camera it turns.
    /// </summary>
    public class HandHeldCam : LookatTarget
    {
    }
}
