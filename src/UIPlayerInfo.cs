/*
 * Fills a player widget with the name, the rank, experience within the current rank with a
 * progress bar, and battle counts with a kill-efficiency percentage.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerInfo : UIWidget {

    [Space]
    [Header("UI settings")]
    public Image playerProgress;

    public Text playerHttpRank;
    public Text playerName;
    public Text currentExp;
    public Text maxExp;
    public Text battles;
    public Text victories;
    public Text destroyed;
    public Text defeats;
    public Text losses;
    public Text efficiency;

    public void SetPlayerInfo(string inputPlayerName, string inputHttpRank, int inputCurrentExp, int inputMaxExp) {
        playerHttpRank.text = inputHttpRank;
        playerName.text = inputPlayerName;

        // N0 with the "ru" culture groups thousands using that culture's separator and shows no
        // decimals, so 12345 appears as "12 345" with that separator.
        currentExp.text = inputCurrentExp.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        maxExp.text = string.Format("/ {0} EXP", inputMaxExp.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat));

        float progress = 1f;
        // A zero max shows a full bar instead of dividing by zero; 250 of 1000 gives 0.25.
        if (inputMaxExp != 0) progress = (float)inputCurrentExp / (float)inputMaxExp;

        playerProgress.fillAmount = progress;
    }

    public void SetPlayerStatistic(HttpBattleStatistic inputBattleStatistic) {
        battles.text = inputBattleStatistic.battles.ToString();
        victories.text = inputBattleStatistic.wins.ToString();
        destroyed.text = inputBattleStatistic.kills.ToString();
        defeats.text = inputBattleStatistic.loses.ToString();
        losses.text = inputBattleStatistic.deaths.ToString();

        float efficiencyPercent = 0;
        // With no kills and no deaths the efficiency is 0. Otherwise it is kills over kills plus
        // deaths, so 2 kills and 1 death give 66.67, rounded to 66.7.
        if (inputBattleStatistic.deaths == 0 && inputBattleStatistic.kills == 0) {
            efficiencyPercent = 0;
        } else {
            efficiencyPercent = (float)inputBattleStatistic.kills / (float)(inputBattleStatistic.kills + inputBattleStatistic.deaths) * 100f;
        }
        efficiency.text = System.Math.Round(efficiencyPercent, 1).ToString();
    }
}
