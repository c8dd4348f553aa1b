using UnityEngine;

/// <summary>
/// Shows live counts of combats, players in combat and players queued. Each setter passes the
/// number on as plain integer text.
/// </summary>
public class UIRandomCombats : UIMenuElement {
    public UIDynamicDescriptionLoader combatsCountLabel;
    public UIDynamicDescriptionLoader playersInCombatsLabel;
    public UIDynamicDescriptionLoader playersInQueueLabel;

    public Color valueColor;

    public void SetCombatsCount(int combatsCount) {
        string text = combatsCount.ToString();
        combatsCountLabel.SetValue(text);
    }

    public void SetPlayersInCombats(int playersInCombatsCount) {
        string text = playersInCombatsCount.ToString();
        playersInCombatsLabel.SetValue(text);
    }

    public void SetPlayersInQueue(int playersInQueueCount) {
        string text = playersInQueueCount.ToString();
        playersInQueueLabel.SetValue(text);
    }
}
