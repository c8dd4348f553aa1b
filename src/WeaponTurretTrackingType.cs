/// <summary>
/// Three turret tracking modes with explicit values 0, 1 and 2.
/// </summary>
public enum WeaponTurretTrackingType
{
	STATIC = 0,
	AUTOMATIC = 1,
	ROTATION_XY = 2
}
