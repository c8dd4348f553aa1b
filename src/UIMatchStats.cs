/*
 * Shows the two teams' kill counts as "first : second". Each frame it rewrites the label only when
 * either count changed since the last write.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMatchStats : MonoBehaviour
{
    public Text mathcLabel;

    private float oldFirstTeamKills;
    private float oldSecondTeamKills;

    public void Update()
    {
        if (LevelManager.Instance == null)
        {
            return;
        }

        // Both cached values start at 0, so at 0 : 0 the label keeps its scene text until a count
        // first changes. For example, after one kill it shows "1 : 0".
        if (oldFirstTeamKills != LevelManager.Instance.firstTeamKills || 
            oldSecondTeamKills != LevelManager.Instance.secondTeamKills)
        {
            mathcLabel.text = string.Format("{0} : {1}", LevelManager.Instance.firstTeamKills, LevelManager.Instance.secondTeamKills);
            oldFirstTeamKills = LevelManager.Instance.firstTeamKills;
            oldSecondTeamKills = LevelManager.Instance.secondTeamKills;
        }
    }
}
