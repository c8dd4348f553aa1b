/*
 * Each frame, adds rotationSpeed times deltaTime to the local Euler angles.
 */
using UnityEngine;

public partial class Rotation : MonoBehaviour {



    private void Update() {
        transform.localRotation=Quaternion.Euler(transform.localRotation.eulerAngles+ rotationSpeed * Time.deltaTime);
    }
}
