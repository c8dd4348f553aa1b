/*
 * Join reply carrying host, port and map; its JSON constructor copies all four fields and logs on
 * a parse failure, leaving them at their defaults.
 */
using System;
using UnityEngine;

public class BattlesJoinMessage : BattlesMessageBase
{
  public string host;
  public int port;
  public string map;

  public BattlesJoinMessage() { }

  public BattlesJoinMessage(string json)
  {
    try
    {
      var parsed = JsonUtility.FromJson<BattlesJoinMessage>(json);
      messageType = parsed.messageType;
      host = parsed.host;
      port = parsed.port;
      map = parsed.map;
    }
    catch (Exception ex)
    {
      Debug.LogError("cant parse BattlesJoinMessage " + ex.Message + "\n\r" + json);
    }
  }
}
