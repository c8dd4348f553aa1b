using System;
using UnityEngine;

/// <summary>
/// The server's answer to a join request, naming the host, port and map of the match.
/// </summary>
public class BattlesJoinMessage : BattlesMessageBase
{
  public string host;
  public int port;
  public string map;

  public BattlesJoinMessage() { }

  /// <summary>
  /// A parse failure is logged and leaves host and map null and port zero.
  /// </summary>
  public BattlesJoinMessage(string json)
  {
    try
    {
      var tmp = JsonUtility.FromJson<BattlesJoinMessage>(json);
      messageType = tmp.messageType;
      host = tmp.host;
      port = tmp.port;
      map = tmp.map;
    }
    catch (Exception ex)
    {
      Debug.LogError("cant parse BattlesJoinMessage " + ex.Message + "\n\r" + json);
    }
  }
}
