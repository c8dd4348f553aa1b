/*
 * Server status counters; its JSON constructor copies the type and all four counts, and if parsing
 * throws it logs and leaves them at zero.
 */
using System;
using UnityEngine;

public class BattlesStatusMessage : BattlesMessageBase
{
  public int playersOnline;
  public int playersInQueue;
  public int playersInBattles;
  public int battlesOnline;

  public BattlesStatusMessage() { }

  public BattlesStatusMessage(string json)
  {
    try
    {
      var parsed = JsonUtility.FromJson<BattlesStatusMessage>(json);
      messageType = parsed.messageType;
      playersOnline = parsed.playersOnline;
      playersInBattles = parsed.playersInBattles;
      playersInQueue = parsed.playersInQueue;
      battlesOnline = parsed.battlesOnline;
    }
    catch (Exception ex)
    {
      Debug.LogError("cant parse BattlesStatusMessage " + ex.Message + "\n\r" + json);
    }
  }
}
