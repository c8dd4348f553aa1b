using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A network message with a player's name and id. Unlike the join and leave messages, the name is
/// written and read before the id.
/// </summary>
public class PlayerNetworkInfo : MessageBase
{
    public string userName;
    public string userId;

    public PlayerNetworkInfo(){}

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(userName);
        writer.Write(userId);
    }

    public override void Deserialize(NetworkReader reader)
    {
        userName = reader.ReadString();
        userId = reader.ReadString();
    }
}
