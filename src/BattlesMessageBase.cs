/*
 * Root message type: messageType is the routing key, and ToByteArray serializes any subclass's
 * public fields as UTF-8 JSON through JsonUtility.
 */
using System;
using UnityEngine;

public class BattlesMessageBase
{
  public BattlesMessageType messageType;

  public BattlesMessageBase() { }

  public BattlesMessageBase(string json)
  {
    try
    {
      var parsed = JsonUtility.FromJson<BattlesMessageBase>(json);
      messageType = parsed.messageType;
    }
    catch (Exception ex)
    {
      Debug.LogError("cant parse BattlesMessageBase " + ex.Message + "\n\r" + json);
    }
  }

  /// <summary>
  /// Used on received data; on failure it also logs the whole received buffer, not just this
  /// fragment.
  /// </summary>
  public BattlesMessageBase(string json, string raw)
  {
    try
    {
      var parsed = JsonUtility.FromJson<BattlesMessageBase>(json);
      messageType = parsed.messageType;
    }
    catch (Exception ex)
    {
      Debug.LogError("cant parse BattlesMessageBase " + ex.Message + "\n\r" + json);
      Debug.LogError(raw);
    }
  }

  public byte[] ToByteArray()
  {
    var json = JsonUtility.ToJson(this);
    return System.Text.Encoding.UTF8.GetBytes(json);
  }
}
