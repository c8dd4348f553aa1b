/*
 * Shows server and online-player labels. Until the first BattlesClient status message they read
 * the localized "connecting" in lowercase; every message then sets the fixed server name "EU" and
 * the reported player count.
 */
using UnityEngine;
using I2.Loc;

public class UIServerStatus : MonoBehaviour
{
	public UIDynamicDescriptionLoader serverLabel;
    public UIDynamicDescriptionLoader playersOnlineLabel;

    /// <summary>
    /// Inserted into a rich-text color tag, so it must be a color name or a hex value that Unity's
    /// rich text accepts.
    /// </summary>
    public string color;

    public void Start()
    {
		serverLabel.SetValue(string.Format("<color={0}>{1}</color>", color, LocalizationManager.GetTermTranslation("connecting").ToLower()));

		BattlesClient.statusEvent += OnBattlesStatusMessage;
    }

    public void OnDestroy()
    {
		BattlesClient.statusEvent -= OnBattlesStatusMessage;
    }

	public void OnBattlesStatusMessage(BattlesStatusMessage message)
	{
		serverLabel.SetValue(string.Format("<color={0}>{1}</color>", color, "EU"));
        playersOnlineLabel.SetValue(string.Format("<color={0}>{1}</color>", color, message.playersOnline));
    }
}
