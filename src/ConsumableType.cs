/// <summary>
/// Sent over the network as its int and to analytics by name, so both stay stable.
/// </summary>
public enum ConsumableType
{
	Repair = 0,
	ShieldCharge = 1
}
