/*
 * Keeps the match HUD in step with the level: team scores, a match clock, per-side ship icons and
 * reward pop-ups. Init subscribes to LevelManager's kill and client-list events and draws the
 * first icon counts, and OnDestroy removes the same handlers. The kill and assist handlers react
 * only when the local ship is the attacker. They show the reward through the combat message and
 * report it to AppMetrica.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

using I2.Loc;

public class HUDCombatStatistics : MonoBehaviour {

	#region Properties
	public Text alliesSidePoint;
	public Text enemySidePoint;

	public UIDynamicDescriptionLoader timer;

	public HUDCombatMessage combatMessage;

	public Image[] alliesIcons;
	public Image[] enemyIcons;

	private float oldFirstTeamKills;
	private float oldSecondTeamKills;

	#endregion

	public void Init() {
		LevelManager.KillShipEvent += OnKillShip;
		LevelManager.AssistKillShipEvent += OnAssistKillShip;

		LevelManager.ClientsListAddEvent += OnClientListChange;
		LevelManager.ClientsListRemoveEvent += OnClientListChange;

		int allies = 0;
		int enemies = 0;

		// Every client whose group matches the local ship's objectGroup counts as an ally, and any
		// other group as an enemy; OnClientListChange repeats the same count.
		foreach (KeyValuePair<NetworkHash128, ClientInfo> pair in LevelManager.Instance.clientsInfo) {
			if (pair.Value.group == PlayerInput.Instance.spaceShip.objectGroup)
				allies += 1;
			else
				enemies += 1;
		}

		SetAlliesCount(allies);
		SetEnemyCount(enemies);
	}

	public void OnDestroy() {
		LevelManager.KillShipEvent -= OnKillShip;
		LevelManager.AssistKillShipEvent -= OnAssistKillShip;

		LevelManager.ClientsListAddEvent -= OnClientListChange;
		LevelManager.ClientsListRemoveEvent -= OnClientListChange;
	}

	public void OnClientListChange(ClientInfo client) {
		int allies = 0;
		int enemies = 0;

		foreach (KeyValuePair<NetworkHash128, ClientInfo> pair in LevelManager.Instance.clientsInfo) {
			if (pair.Value.group == PlayerInput.Instance.spaceShip.objectGroup)
				allies += 1;
			else
				enemies += 1;
		}

		SetAlliesCount(allies);
		SetEnemyCount(enemies);
	}

	/// <summary>
	/// Enables the first count icons and disables the rest; a count above the array length shows
	/// them all, and 0 or less hides every icon.
	/// </summary>
	public void SetAlliesCount(int count) {
		for (int i = 0; i < alliesIcons.Length; ++i) {
			if (i < count)
				alliesIcons[i].enabled = true;
			else
				alliesIcons[i].enabled = false;
		}
	}

    public void SetEnemyCount(int count) {
        for (int i = 0; i < enemyIcons.Length; ++i) {
            if (i < count)
                enemyIcons[i].enabled = true;
            else
                enemyIcons[i].enabled = false;
        }
    }

    #region User events methods
    public void OnKillShip(AttackArgs attackArgs, int exp, int cr) {
		if (SpaceShipNetworkBehaviour.Local.netId == attackArgs.attacker) {
			// The plus sign is added only for positive values; zero prints without a sign, and a
			// negative amount carries its own minus.
			var expString = exp > 0 ? "+" : string.Empty;
			var crString = cr > 0 ? "+" : string.Empty;
			// Premium users get 1.5 times the reward, truncated toward zero: 25 EXP and 10 CR
			// display as +37EXP +15CR.
			var currentExp = (int)(exp * (UserManager.Instance.userInfo.premium ? 1.5f : 1f));
			var currentCr = (int)(cr * (UserManager.Instance.userInfo.premium ? 1.5f : 1f));

			combatMessage.ShowMessageOnce(
				LocalizationManager.GetTermTranslation("target-destroyed"),
				$"{expString}{ currentExp }EXP {crString}{ currentCr}CR"				
			);

			VoiceController.PlayVoice("target_destroyed", PlayerInput.Instance.spaceShip.faction);

			// report to app metrika
			Dictionary<string, object> appMetrica = new Dictionary<string, object>();
			appMetrica.Add("exp", currentExp.ToString());
			appMetrica.Add("cr", currentCr.ToString());
			AppMetrica.Instance.ReportEvent("Kill", appMetrica);
		}
	}

	public void OnAssistKillShip(AttackArgs attackArgs, int exp, int cr) {
		
		if (SpaceShipNetworkBehaviour.Local.netId == attackArgs.attacker) {
			var expString = exp > 0 ? "+" : string.Empty;
			var crString = cr > 0 ? "+" : string.Empty;
			var currentExp = (int)(exp * (UserManager.Instance.userInfo.premium ? 1.5f : 1f));
			var currentCr = (int)(cr * (UserManager.Instance.userInfo.premium ? 1.5f : 1f));

			combatMessage.ShowMessageOnce(
				LocalizationManager.GetTermTranslation("target-assist"),
				$"{expString}{ currentExp }EXP {crString}{ currentCr}CR"
			);

			// report to app metrika
			Dictionary<string, object> appMetrica = new Dictionary<string, object>();
			appMetrica.Add("exp", currentExp.ToString());
			appMetrica.Add("cr", currentCr.ToString());
			AppMetrica.Instance.ReportEvent("Kill Assist", appMetrica);
		}
	}
	#endregion

	public void Update() {
		if (LevelManager.Instance == null)
			return;
		
		// The labels are rewritten only when a stored score differs; with the local ship in group
		// 1 the first team shows as allies, otherwise the sides swap.
		if (oldFirstTeamKills != LevelManager.Instance.firstTeamKills || oldSecondTeamKills != LevelManager.Instance.secondTeamKills) {
			if (PlayerInput.Instance.spaceShip.objectGroup == 1) {
				alliesSidePoint.text = LevelManager.Instance.firstTeamKills.ToString();
				enemySidePoint.text = LevelManager.Instance.secondTeamKills.ToString();

				oldFirstTeamKills = LevelManager.Instance.firstTeamKills;
				oldSecondTeamKills = LevelManager.Instance.secondTeamKills;
			} else {
				enemySidePoint.text = LevelManager.Instance.firstTeamKills.ToString();
				alliesSidePoint.text = LevelManager.Instance.secondTeamKills.ToString();

				oldSecondTeamKills = LevelManager.Instance.firstTeamKills;
				oldFirstTeamKills = LevelManager.Instance.secondTeamKills;
			}
		}

		// Shows minutes and seconds with two digits each, so a timer of 125 shows 02:05.
		timer.SetValue(string.Format("{0:00}:{1:00}", LevelManager.Instance.timer / 60, LevelManager.Instance.timer % 60)); 
	}
}
