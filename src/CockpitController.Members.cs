using UnityEngine;

public partial class CockpitController
{
	// Current shake offset, resampled every noiseDelay seconds.
	private Vector3 randomVector;
}
