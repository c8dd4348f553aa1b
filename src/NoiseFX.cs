/*
 * Stores a noise vector that subclasses apply in their own updates.
 */
using UnityEngine;

public partial class NoiseFX : MonoBehaviour {

    public virtual void SetRandomPosition(Vector3 inputRandomVector)
    {
        randomVector = inputRandomVector;
    }
}
