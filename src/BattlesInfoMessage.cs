/*
 * A network message with four counts: players online, battles, players in battles and players
 * queued. Each count is sent as a packed unsigned integer and read back in the same order.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BattlesInfoMessage : MessageBase
{
    public int playersOnline;
    public int battlesOnline ;
    public int inBattlesOnline;
    public int inQueue;

    public BattlesInfoMessage(){}

    public override void Serialize(NetworkWriter writer)
    {
        // The uint cast round-trips through the int cast on read, so a negative count comes back
        // unchanged.
        writer.WritePackedUInt32((uint)playersOnline);
        writer.WritePackedUInt32((uint)battlesOnline);
        writer.WritePackedUInt32((uint)inBattlesOnline);
        writer.WritePackedUInt32((uint)inQueue);
    }

    public override void Deserialize(NetworkReader reader)
    {
        playersOnline = (int)reader.ReadPackedUInt32();
        battlesOnline = (int)reader.ReadPackedUInt32();
        inBattlesOnline = (int)reader.ReadPackedUInt32();
        inQueue = (int)reader.ReadPackedUInt32();
    }
}
