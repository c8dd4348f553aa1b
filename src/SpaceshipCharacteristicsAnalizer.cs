/*
 * On each GUI pass, labels the attached rigidbody's angular velocity, first in the object's local
 * axes and then as its overall magnitude. Draws nothing without a Rigidbody.
 */
using UnityEngine;

public class SpaceshipCharacteristicsAnalizer : MonoBehaviour {

	public void OnGUI () {
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb == null)
            return;

        Vector3 localAngularVelocity = transform.InverseTransformDirection(rb.angularVelocity);

        GUILayout.Label(string.Format("{0} {1} {2}", localAngularVelocity.x, localAngularVelocity.y, localAngularVelocity.z));
        GUILayout.Label(string.Format("{0}", rb.angularVelocity.magnitude));
	}
}
