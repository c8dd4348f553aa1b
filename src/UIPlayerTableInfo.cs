/*
 * One row of a player results table: name, kills/deaths text, points and efficiency, set either
 * from raw strings or from a battle result record.
 */
using UnityEngine;

public class UIPlayerTableInfo : MonoBehaviour {

    public UnityEngine.UI.Text player;
    public UnityEngine.UI.Text killsDeaths;
    public UnityEngine.UI.Text EXPCR;
    public UnityEngine.UI.Text eff;

    public void SetData(string inputPlayerName, string inputKillsDeaths, string inputEXPCR, string inputEff) {
        this.player.text = inputPlayerName;
        this.killsDeaths.text = inputKillsDeaths;
        this.EXPCR.text = inputEXPCR;
        this.eff.text = inputEff;
    }

    public void SetData(UIBattleResultData data){
        player.text = data.playerName;
        killsDeaths.text = data.killsDeaths;
        EXPCR.text = data.points.ToString();
        // Efficiency is a fraction shown as a whole percentage, so 0.756 becomes "76%".
        eff.text = $"{(data.efficiency*100).ToString("F0")}%";
    }    
}
