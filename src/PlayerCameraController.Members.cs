using UnityEngine;

public partial class PlayerCameraController
{
	// Lagging velocity offset of the outside view.
	private Vector3 m_smoothedSpeed;
}
