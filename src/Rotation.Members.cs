using UnityEngine;

public partial class Rotation
{
	// Euler degrees per second.
	public Vector3 rotationSpeed;
}
