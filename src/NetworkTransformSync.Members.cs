using UnityEngine;

public partial class NetworkTransformSync
{
	// Distance travelled at the synced velocity since the last position update.
	Vector3 extrapolatedOffset;
}
