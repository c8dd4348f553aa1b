/*
 * Short message type codes that tag the battle messages sent on the network.
 */
using UnityEngine.Networking;

public class BattleMsgType
{
	public const short Verify = 10000;
	public const short Info = 10001;
	public const short Join = 10002;
	public const short Leave = 10003;
}
