/*
 * Chat payload that adds a text field to the base message; its JSON constructor copies both fields
 * through JsonUtility and only logs if parsing throws.
 */
using System;
using UnityEngine;

public class BattlesChatMessage : BattlesMessageBase
{
  public string message;

  public BattlesChatMessage() { }

  public BattlesChatMessage(string json)
  {
    try
    {
      var parsed = JsonUtility.FromJson<BattlesChatMessage>(json);
      messageType = parsed.messageType;
      message = parsed.message;
    }
    catch (Exception ex)
    {
      Debug.LogError("cant parse BattlesChatMessage " + ex.Message + "\n\r" + json);
    }
  }
}
