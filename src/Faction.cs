/// <summary>
/// Serialized on ships and voice containers; 0 is the faction-less default.
/// </summary>
public enum Faction
{
	NO_FRACTION = 0,
	MARS = 1,
	USI = 2
}
