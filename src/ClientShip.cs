/// <summary>
/// A joined player's ship set and the sum of its hull and module reward modifiers.
/// </summary>
public class ClientShip
{
	public HttpShipset shipset;
	public double expMod;
	public double crMod;
}
