/// <summary>
/// moveOutside follows the ship with a lagging offset; lockMove sits on the ship.
/// </summary>
public enum PlayerCameraTranslationType
{
	moveOutside = 0,
	lockMove = 1
}
