/*
 * Message sent first after connecting, carrying the auth tokens and app version; its JSON
 * constructor copies them, or logs on failure.
 */
using System;
using UnityEngine;

public class BattlesVerifyMessage : BattlesMessageBase
{
  public string accessToken;
  public string verifyToken;
  public string version;

  public BattlesVerifyMessage() { }

  public BattlesVerifyMessage(string json)
  {
    try
    {
      var parsed = JsonUtility.FromJson<BattlesVerifyMessage>(json);
      messageType = parsed.messageType;
      accessToken = parsed.accessToken;
      verifyToken = parsed.verifyToken;
      version = parsed.version;
    }
    catch (Exception ex)
    {
      Debug.LogError("cant parse BattlesVerifyMessage " + ex.Message + "\n\r" + json);
    }
  }
}
