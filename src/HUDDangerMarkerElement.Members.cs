using UnityEngine;

public partial class HUDDangerMarkerElement
{
	// Screen point of the target from the last UpdatePosition; z below 0 is behind the camera.
	private Vector3 screenPosition;
	private Vector3 currentPosition;
}
