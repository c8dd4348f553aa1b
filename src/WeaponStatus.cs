/// <summary>
/// notReady is 0 so a new weapon starts cold and warms up on its first activation.
/// </summary>
public enum WeaponStatus
{
	notReady = 0,
	preparation = 1,
	ready = 2
}
