using UnityEngine;

public partial class RandomRotation
{
	// Random noise phase per axis, picked in Start.
	private Vector3 startRotation;
}
