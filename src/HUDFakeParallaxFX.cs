/*
 * Fakes parallax on the HUD from the player ship's motion on each physics step. The ship's local
 * roll rate, plus the randomVector jitter from NoiseFX, tilts this transform around z. The ship's
 * velocity in camera space shifts each listed HUD object by its own weight, and both moves are
 * smoothed with a lerp.
 */
using UnityEngine;

public class HUDFakeParallaxFX : NoiseFX
{
    public Camera gameCamera;
    public float smooth;

    public Transform[] hudDynamicObjects;
    public float[] hudDynamicValues;

    public void FixedUpdate()
    {
        if (PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody == null)
            return;

        var tilt = (PlayerInput.Instance.spaceShip.transform.InverseTransformDirection(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody.angularVelocity) + randomVector);
        // Only the roll component remains, negated, and the angular velocity is fed to
        // Quaternion.Euler as if it were degrees.
        tilt.x = 0;
        tilt.y = 0;
        tilt.z *= -1;
        transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(tilt), smooth * Time.deltaTime);

        var shift = (gameCamera.transform.InverseTransformDirection(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody.velocity) * (0.2f * 2)) + randomVector * 5;
        shift.z *= 0;

        // hudDynamicValues[i] weights object i, so that array must be at least as long as
        // hudDynamicObjects.
        for (int i = 0; i < hudDynamicObjects.Length; i++)
        {
            hudDynamicObjects[i].localPosition = Vector3.Lerp(hudDynamicObjects[i].localPosition, shift * hudDynamicValues[i], smooth * Time.deltaTime);
        }
    }
}
