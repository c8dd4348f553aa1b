/*
 * A network message naming the player who leaves: Serialize writes the id then the name, and
 * Deserialize reads them in that order.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BattleLeaveMessage : MessageBase
{
    public string userId;
    public string userName;
    

    public BattleLeaveMessage(){}

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(userId);
        writer.Write(userName);
    }

    public override void Deserialize(NetworkReader reader)
    {
        userId = reader.ReadString();
        userName = reader.ReadString();
    }
}
