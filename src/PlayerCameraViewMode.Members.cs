using UnityEngine;

public partial class PlayerCameraViewMode
{
	// Offset from the ship: y up and z forward.
	[SerializeField] Vector3 cameraPosition;
}
