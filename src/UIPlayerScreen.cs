/*
 * Shows a player's rank and battle stats, with experience measured from the current rank's
 * threshold. For example, 1500 exp between ranks at 1000 and 3000 shows 500 of 2000.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerScreen : UICategory {

    [Space]
    [Header("Prefab references")]
    public UIPlayerInfo playerWidget;

    public void SetInfo(UserInfo userInfo) {

        HttpRank rank = BackendManager.GetRank(userInfo.exp);
        HttpRank nextRank = BackendManager.GetNextRank(rank);

        int currentPlayerExp = userInfo.exp - rank.exp;
        int maxPlayerExp = (nextRank.exp - rank.exp);

        playerWidget.SetPlayerInfo(userInfo.name, rank.name, currentPlayerExp, maxPlayerExp);
        playerWidget.SetPlayerStatistic(userInfo.battleStatistic);
    }
}
