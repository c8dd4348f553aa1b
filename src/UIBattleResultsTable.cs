using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-battle results window: one row per player of each team, best points first. It stays active
/// while closed, so Instance is set from the scene's start.
/// </summary>
public class UIBattleResultsTable : UIWindowOld2
{
	public static UIBattleResultsTable Instance { get; private set; }

	public UIPlayerTableInfo rowTemplate;

	public RectTransform firstTeamContainer;

	public RectTransform secondTeamContainer;

	private List<UIPlayerTableInfo> m_rows = new List<UIPlayerTableInfo>();

	public void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	public void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Opens the table filled with the scores as they are now.
	/// </summary>
	public override void Open()
	{
		foreach (UIPlayerTableInfo row in m_rows)
		{
			Destroy(row.gameObject);
		}
		m_rows = new List<UIPlayerTableInfo>();

		List<ClientInfo> clients = new List<ClientInfo>(LevelManager.Instance.clientsInfo.Values);
		clients.Sort((x, y) => y.points.CompareTo(x.points));

		foreach (ClientInfo client in clients)
		{
			UIBattleResultData data = new UIBattleResultData();
			data.playerName = Utilities.PlayerNameStringToPlayerName(client.userName);
			data.killsDeaths = client.kills + "/" + client.deaths;
			data.points = client.points;
			// Kills as a share of kills plus deaths; with neither it is 0.
			data.efficiency = client.kills + client.deaths == 0 ? 0f : (float)client.kills / (client.kills + client.deaths);

			UIPlayerTableInfo row = Instantiate(rowTemplate);
			row.transform.SetParent(client.group == 1 ? firstTeamContainer : secondTeamContainer);
			row.transform.localScale = new Vector3(1f, 1f, 1f);
			row.gameObject.SetActive(true);
			row.SetData(data);

			m_rows.Add(row);
		}

		base.Open();
	}

	/// <summary>
	/// Closes the table at once, e.g. when the local ship is destroyed.
	/// </summary>
	public void HideForce()
	{
		Close();
	}
}
