/*
 * Start picks a random velocity per axis between minDirection and maxDirection; Update moves the
 * object along it, scaled, and spins it about rotationAxis.
 */
using UnityEngine;

partial class ParralaxItem : MonoBehaviour {
    public float rotationSpeed;
    public float scale = 1.0f;
    
    void Start() {
        direction = new Vector3(Random.Range(minDirection.x, maxDirection.x), Random.Range(minDirection.y, maxDirection.y), Random.Range(minDirection.z, maxDirection.z));
    }
    
    void Update() {
        transform.position += direction * Time.deltaTime * scale;
        transform.Rotate(rotationAxis, rotationSpeed * Time.deltaTime);
    }
}
