/*
 * Sways a HUD camera each frame: its local position eases away from its Start pose against the
 * player ship's velocity, and its roll follows the ship's spin, both with the SetRandomPosition
 * noise added.
 */
using UnityEngine;

public class HUDCameraController : NoiseFX{

	// Use this for initialization
	public new void Start () {
        initPos = transform.localPosition;
	}
	
	public new void LateUpdate () {

        if(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody == null)
        {
            return;
        }

        Vector3 vel = transform.InverseTransformDirection(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody.velocity) * 0.4f;

        vel.z *= 0;

        Vector3 tilt = transform.InverseTransformDirection(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody.angularVelocity);

        tilt.x = 0;
        tilt.y = 0;
        tilt.z *= -1;

        transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(tilt + randomVector * 2), 3 * Time.deltaTime);
        // Zeroing z after the rotation step keeps the noise out of forward position, and the
        // change stays in the field until SetRandomPosition is called again.
        randomVector.z *= 0;
        transform.localPosition = Vector3.Lerp(transform.localPosition, initPos - vel + randomVector * 100, 3 * Time.deltaTime);
	}
}
