/// <summary>
/// Matchmaking message kinds, sent as ints. verify is 0 because the verify message never sets its
/// type.
/// </summary>
public enum BattlesMessageType
{
	verify = 0,
	status = 1,
	join = 2,
	leave = 3,
	chat = 4
}
