using UnityEngine;

public partial class DamagedStationAnimationNetworkSync
{
	// One entry per station part; y is its spin in degrees per second before speedMod.
	public Vector2[] partsSpeed;
}
