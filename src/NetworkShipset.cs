/// <summary>
/// The parts of a ship set that battles need: hull id and the module id of each slot.
/// </summary>
public struct NetworkShipset
{
	public string shipId;
	public string[] weapons;
	public string[] subsystems;
}
