/*
 * Menu element that shows three counts for random combats: combats running, players in combat and
 * players queued. Each count is written as plain text into its dynamic description label.
 */
using UnityEngine;

public class UIRandomCombats : UIMenuElement {
    public UIDynamicDescriptionLoader combatsCountLabel;
    public UIDynamicDescriptionLoader playersInCombatsLabel;
    public UIDynamicDescriptionLoader playersInQueueLabel;

    public Color valueColor;

    public void SetCombatsCount(int combatsCount) {
        combatsCountLabel.SetValue(combatsCount.ToString());
    }

    public void SetPlayersInCombats(int playersInCombatsCount) {
        playersInCombatsLabel.SetValue(playersInCombatsCount.ToString());
    }

    public void SetPlayersInQueue(int playersInQueueCount) {
        playersInQueueLabel.SetValue(playersInQueueCount.ToString());
    }
}
