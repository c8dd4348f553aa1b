/*
 * Moves a chase camera each frame to follow the local player's ship from a fixed offset behind and
 * above. It lags back in proportion to velocity and adds rotational jitter from the base class's
 * randomVector. It also refreshes the HUD strobe and passes the clamped throttle to the camera
 * animator; Init only forwards to the strobe's Init.
 */
using UnityEngine;

public class GameCameraController : NoiseFX
{
    public HUDControlStrobe control;
    public Animator cameraAnimator;

    public void Init()
    {
        control.Init();
    }

    private void Update()
    {
        if (PlayerInput.Instance.spaceShip != null)
        {
            // Velocity (0, 10, 50) becomes (0, -0.7, -5): opposite the motion, a tenth of it, with
            // the vertical part damped further.
            var speedlerp = -PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody.velocity * 0.1f;
            speedlerp.y *= 0.7f;
            smoothedSpeed = Vector3.Lerp(smoothedSpeed, speedlerp, Time.deltaTime * 7f);
            // The base offset is 3 units up and 7 back along the ship's own axes, plus the
            // smoothed lag.
            transform.position = PlayerInput.Instance.spaceShip.transform.position +
                smoothedSpeed +
                PlayerInput.Instance.spaceShip.transform.up * 3 -
                PlayerInput.Instance.spaceShip.transform.forward * 7;
            // Jitter adds up to five times randomVector in degrees to the look angles, blended in
            // at 5 × deltaTime.
            transform.rotation = Quaternion.Lerp(transform.rotation,
                Quaternion.Euler(Quaternion.LookRotation(PlayerInput.Instance.spaceShip.transform.forward, Vector3.up).eulerAngles + randomVector * 5f),
                Time.deltaTime * 5f);
        }

        control.UpdateStrobeTransform();
        if (PlayerInput.Instance.spaceShip != null)
        {
            // Throttle is clamped to 0.15–1 and damped over 0.1 seconds by the animator.
            float throttle = Mathf.Clamp(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.throttle, 0.15f, 1f);
            cameraAnimator.SetFloat("Throttle", throttle, 0.1f, Time.deltaTime);
        }
    }
}
