/// <summary>
/// Kind of mount a weapon slot filter accepts.
/// </summary>
public enum WeaponSlotType
{
	gun = 0,
	missile = 1,
	turret = 2
}
