using UnityEngine.Networking;

/// <summary>
/// A player's place and score in the current battle. A struct: LevelManager copies entries,
/// changes them and writes them back by key, and an unknown key gives the default value.
/// </summary>
public struct ClientInfo
{
	public NetworkHash128 assetId;
	public int connectionId;
	public string userId;
	public string userName;
	public int group;
	public NetworkShipset shipConfig;
	public int exp;
	public int credits;
	public int points;
	public int kills;
	public int deaths;
	public bool win;
}
