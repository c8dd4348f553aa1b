using UnityEngine;

public partial class NoiseFX
{
	// Current shake offset; subclasses add it to their rotation and position.
	protected Vector3 randomVector;
	// Local position the HUD returns to once the shake and sway settle.
	protected Vector3 initPos;
	// Lagging velocity offset of the following camera.
	protected Vector3 smoothedSpeed;
}
