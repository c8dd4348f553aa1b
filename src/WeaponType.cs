/// <summary>
/// GUN covers the ordinary guns that HUDController gives its default marker.
/// </summary>
public enum WeaponType
{
	GUN = 0,
	MISSILES = 1,
	TURRET = 2
}
