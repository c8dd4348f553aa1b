using UnityEngine;

partial class ParralaxItem
{
	public Vector3 minDirection;
	public Vector3 maxDirection;
	public Vector3 rotationAxis;
	// Drift picked in Start between minDirection and maxDirection.
	private Vector3 direction;
}
