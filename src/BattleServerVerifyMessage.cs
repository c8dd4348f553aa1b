/*
 * A network message carrying an access token, a verify token and a version string. Deserialize
 * must read the three strings in the same order that Serialize writes them.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BattleServerVerifyMessage : MessageBase
{
    public string accessToken;
    public string verifyToken;
    public string version;

    public BattleServerVerifyMessage(){}

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(accessToken);
        writer.Write(verifyToken);
        writer.Write(version);
    }

    public override void Deserialize(NetworkReader reader)
    {
        accessToken = reader.ReadString();
        verifyToken = reader.ReadString();
        version = reader.ReadString();
    }
}
