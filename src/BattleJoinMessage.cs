/*
 * A network message carrying a player's id, name and game server host and port. Serialize writes
 * the three strings and then the port as a packed unsigned integer, and Deserialize reads them
 * back in that same order.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BattleJoinMessage : MessageBase
{
    public string userId;
    public string userName;
    public string gameServerHost;
    public int gameServerPort;

    public BattleJoinMessage(){}

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(userId);
        writer.Write(userName);
        writer.Write(gameServerHost);
        // Casting to uint and back keeps any int value unchanged, including negatives.
        writer.WritePackedUInt32((uint)gameServerPort);
    }

    public override void Deserialize(NetworkReader reader)
    {
        userId = reader.ReadString();
        userName = reader.ReadString();
        gameServerHost = reader.ReadString();
        gameServerPort = (int)reader.ReadPackedUInt32();
    }
}
