/*
 * Keeps the state of one networked battle round: the roster of players keyed by the asset id of
 * their objects, the team kill scores, a countdown timer and each player's points, exp and
 * credits. Server-side methods change the roster and scores, then push each change to the other
 * clients through the Call* wrappers and Rpc* methods. The Rpc* bodies skip the server, so a host
 * does not apply the same change twice. Init sets the static Instance and OnDestroy clears it, and
 * StartBattle starts the countdown. A round ends when the timer runs out or a team reaches
 * maxKillsPerRound; then rewards are added and the match is stopped. Static events report roster
 * changes, kills, assists and the end of the battle to listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

// Синглтон. Хранит состояние уровня
[NetworkSettings(channel = 0, sendInterval = 0.1f)]
public class LevelManager : NetworkBehaviour
{
	/// <summary>
	/// Arguments are the attack and the exp and credits it earned, after the ship modifiers are
	/// applied; raised on the server and, through RpcOnKill, on the other clients.
	/// </summary>
	public static event Action<AttackArgs, int, int> KillShipEvent;
	public static event Action<AttackArgs, int, int> AssistKillShipEvent;
	public static event Action CompleteBattleEvent;
	public static LevelManager Instance { get; private set; }

	public static event Action<ClientInfo> ClientsListAddEvent;
	public static event Action<ClientInfo> ClientsListRemoveEvent;
	public static event Action<ClientInfo[]> ClientsListChangeEvent;

	/// <summary>
	/// Keyed by connectionId as a string. Read in OnDisableSpaceObject for expMod and crMod; a
	/// missing entry falls back to a default ClientShip.
	/// </summary>
	public Dictionary<string, ClientShip> shipSetsInfo = new Dictionary<string, ClientShip>();

	/// <summary>
	/// Keyed by userId. Holds the stats of players who left, so AddClientInfo can restore them when
	/// the same user returns.
	/// </summary>
	public Dictionary<string, ClientInfo> disconnectedClients = new Dictionary<string, ClientInfo>();
	/// <summary>
	/// Keyed by the NetworkHash128 asset id of each player's object. Entries are read, edited and
	/// then written back under their key.
	/// </summary>
	public Dictionary<NetworkHash128, ClientInfo> clientsInfo = new Dictionary<NetworkHash128, ClientInfo>();

	/// <summary>
	/// Static, so it outlives any single instance; RpcCompleteBattle sets it and Reset and Init
	/// clear it.
	/// </summary>
	public static bool battleIsComplete;
	/// <summary>
	/// Starts true, so Update and OnDisableSpaceObject do nothing until StartBattle clears it. It
	/// is set again when the round ends.
	/// </summary>
	private bool m_blockTimer = true;
	/// <summary>
	/// Together with the checks around it, this calls BackendManager.BlockBattle at most once
	/// between StartBattle or Reset calls.
	/// </summary>
	private bool m_blockBattle;

	[SyncVar]
	public int firstTeamKills;
	[SyncVar]
	public int secondTeamKills;
	/// <summary>
	/// Whole seconds for clients, while m_timer keeps the exact fractional countdown on the server.
	/// </summary>
	[SyncVar]
	public int timer;
	private float m_timer;
	public Transform[] spawnPoints;

	// Метод нужен для обнуления состояния перед следующим раундом
	public void Reset()
	{
		disconnectedClients = new Dictionary<string, ClientInfo>();
		clientsInfo = new Dictionary<NetworkHash128, ClientInfo>();
		battleIsComplete = false;
		m_blockTimer = true;
		m_blockBattle = false;
		NetworkfirstTeamKills = 0;
		NetworksecondTeamKills = 0;
		Networktimer = 0;
		m_timer = 0;
	}

	public void Init()
	{
		// Only the first instance registers for space-object events. Every instance still triggers
		// the client scene-change handling below.
		if (Instance == null)
		{
			Instance = this;
			LevelManager.battleIsComplete = false;
			SpaceObject.StaticDisableSpaceObjectEvent += OnDisableSpaceObject;
		}
		
		if (GameNetworking.Instance.client != null)
			GameNetworking.Instance.OnClientSceneChanged(GameNetworking.Instance.client.connection);
	}

	public void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
			SpaceObject.StaticDisableSpaceObjectEvent -= OnDisableSpaceObject;
		}
	}
	
	public void StartBattle()
	{
		Debug.LogFormat("{0} {1} - {2}: Start battle!", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name);
		// Both counters start at battleTime; Update counts m_timer down and copies it into timer.
		Networktimer = ApplicationManager.Instance.battleTime;
		m_timer = ApplicationManager.Instance.battleTime;
		m_blockBattle = false;
		m_blockTimer = false;
	}

	[ServerCallback]
	public void Update()
	{
		if (!NetworkServer.active) return;
		if (m_blockTimer) return;
		
		m_timer -= Time.deltaTime;
		// With battleTime 600, BlockBattle runs once m_timer falls to 180 or below.
		if (!m_blockBattle && m_timer <= ApplicationManager.Instance.battleTime * 0.3f)
		{
			BackendManager.BlockBattle();
			m_blockBattle = true;
		}
		if (m_timer <= 0)
		{
			// A draw leaves winner at 0, so no group gets the victory multiplier.
			int winner = 0;
			if (firstTeamKills > secondTeamKills)
				winner = 1;
			if (secondTeamKills > firstTeamKills)
				winner = 2;
			
			// Copying to an array lets the loop write entries back to the dictionary without
			// enumerating it at the same time.
			ClientInfo[] infos = new ClientInfo[clientsInfo.Count];
			clientsInfo.Values.CopyTo(infos, 0);
			for (int i = 0; i < infos.Length; i++)
			{
				// Example: exp 1000 becomes 1250 and credits 0 become 500; with victoryBooster 1.5
				// a winner ends with 1875 exp and 750 credits.
				infos[i].exp += 250;
				infos[i].credits += 500;
				if (infos[i].group == winner)
				{
					infos[i].win = true;
					infos[i].exp = (int)(infos[i].exp * ApplicationManager.Instance.victoryBooster);
					infos[i].credits = (int)(infos[i].credits * ApplicationManager.Instance.victoryBooster);
				}
				clientsInfo[infos[i].assetId] = infos[i];
			}
			
			Networktimer = 0;
			CallRpcCompleteBattle();
			GameNetworking.Instance.StopMatch();
			m_blockTimer = true;
		}
		else
		{
			// timer only changes when the truncated second drops, e.g. m_timer 59.7 against timer
			// 60 sets it to 59.
			if (m_timer < timer)
				Networktimer = (int)m_timer;
		}
	}

	public void ApplyPlayersData(ClientInfo[] clients)
	{
		// Replaces the whole roster. Add throws if two entries share an assetId.
		clientsInfo = new Dictionary<NetworkHash128, ClientInfo>();
		foreach(var ci in clients)
		{
			clientsInfo.Add(ci.assetId, ci);
		}
	}

	[ServerCallback]
	public void AddClientInfo(ClientInfo clientInfo)
	{
		if (!NetworkServer.active) return;

		ClientInfo ci = clientInfo;

		// A returning user keeps their earlier stats but takes the new asset id, connection, ship
		// and group.
		if (disconnectedClients.ContainsKey(clientInfo.userId))
		{
			ci = disconnectedClients[clientInfo.userId];
			ci.assetId = clientInfo.assetId;
			ci.connectionId = clientInfo.connectionId;
			ci.shipConfig = clientInfo.shipConfig;
			ci.group = clientInfo.group;
			disconnectedClients.Remove(clientInfo.userId);
		}

		// Add throws if this assetId is already in the roster.
		clientsInfo.Add(ci.assetId, ci);

		if (ClientsListAddEvent != null) ClientsListAddEvent(ci);

		// Sends the incoming clientInfo and not the merged one; each client does the same merge
		// against its own disconnectedClients.
		CallRpcAddClientInfo(clientInfo);
	}

	[ClientRpc]
	public void RpcAddClientInfo(ClientInfo clientInfo)
	{
		// The server already applied this change in AddClientInfo.
		if (isServer) return;
		
		ClientInfo ci = clientInfo;

		if (disconnectedClients.ContainsKey(clientInfo.userId))
		{
			ci = disconnectedClients[clientInfo.userId];
			ci.assetId = clientInfo.assetId;
			ci.connectionId = clientInfo.connectionId;
			ci.shipConfig = clientInfo.shipConfig;
			ci.group = clientInfo.group;
			disconnectedClients.Remove(clientInfo.userId);
		}
		clientsInfo.Add(ci.assetId, ci);
		if (ClientsListAddEvent != null) ClientsListAddEvent(ci);
	}

	public ClientInfo GetClientInfo(NetworkHash128 assetId)
	{
		if (clientsInfo.ContainsKey(assetId))
			return clientsInfo[assetId];
		// An unknown asset id gives a default ClientInfo instead of an exception.
		return new ClientInfo();
	}

	[ServerCallback]
	public void RemoveClientInfo(int connectionId)
	{
		if (!NetworkServer.active) return;

		NetworkHash128 rmId = new NetworkHash128();
		foreach(var kvp in clientsInfo)
		{
			// Only the first entry with this connection is handled. Its stats are moved to
			// disconnectedClients: an existing record there gets only credits, deaths, points, exp
			// and kills updated.
			if (kvp.Value.connectionId.Equals(connectionId))
			{
				if (disconnectedClients.ContainsKey(kvp.Value.userId))
				{
					ClientInfo inf = disconnectedClients[kvp.Value.userId];
					inf.credits = kvp.Value.credits;
					inf.deaths = kvp.Value.deaths;
					inf.points = kvp.Value.points;
					inf.exp = kvp.Value.exp;
					inf.kills = kvp.Value.kills;
					disconnectedClients[inf.userId] = inf;
				}
				else
					disconnectedClients.Add(kvp.Value.userId, kvp.Value);
				rmId = kvp.Key;
				break;
			}
		}
		
		// The removal happens after the loop because a dictionary cannot lose entries while it is
		// being enumerated.
		if (clientsInfo.ContainsKey(rmId))
		{
			if (ClientsListRemoveEvent != null) ClientsListRemoveEvent(clientsInfo[rmId]);
			clientsInfo.Remove(rmId);
		}

		// Sent even when no entry matched the connection.
		CallRpcRemoveClientInfo(connectionId);
	}

	[ClientRpc]
	public void RpcRemoveClientInfo(int connectionId)
	{
		if (isServer) return;

		NetworkHash128 rmId = new NetworkHash128();
		foreach(var kvp in clientsInfo)
		{
			if (kvp.Value.connectionId.Equals(connectionId))
			{
				if (disconnectedClients.ContainsKey(kvp.Value.userId))
				{
					ClientInfo inf = disconnectedClients[kvp.Value.userId];
					inf.credits = kvp.Value.credits;
					inf.deaths = kvp.Value.deaths;
					inf.points = kvp.Value.points;
					inf.exp = kvp.Value.exp;
					inf.kills = kvp.Value.kills;
					disconnectedClients[inf.userId] = inf;
				}
				else
					disconnectedClients.Add(kvp.Value.userId, kvp.Value);
				rmId = kvp.Key;
				break;
			}
		}
		
		if (clientsInfo.ContainsKey(rmId))
		{
			if (ClientsListRemoveEvent != null) ClientsListRemoveEvent(clientsInfo[rmId]);
			clientsInfo.Remove(rmId);
		}
	}

	[ServerCallback]
	public void OnDisableSpaceObject(SpaceObject disabledSpaceObject)
	{
		if (!NetworkServer.active) return;
		if (m_blockTimer) return;
		List<ClientInfo> changedClients = new List<ClientInfo>();

		var lastAttack = disabledSpaceObject.GetLastAttackArgs();
		NetworkHash128 dieClientAssId = disabledSpaceObject.GetComponent<NetworkIdentity>().assetId;
		// The indexer throws if the disabled object's asset id is not in the roster.
		ClientInfo dieInfo = clientsInfo[dieClientAssId];
		dieInfo.deaths++;
		clientsInfo[dieClientAssId] = dieInfo;
		changedClients.Add(dieInfo);

		var killer = ClientScene.FindLocalObject(lastAttack.attacker);
		// With no killer found, only the death is counted.
		if (killer != null)
		{
			NetworkHash128 killerAssId = killer.GetComponent<NetworkIdentity>().assetId;
			ClientInfo killerInfo = clientsInfo[killerAssId];
			// Killing a teammate costs the killer one kill and lowers that team's score by one.
			if (dieInfo.group == killerInfo.group)
			{
				killerInfo.kills--;
				if (dieInfo.group == 1)
					NetworkfirstTeamKills = Instance.firstTeamKills - 1;
				if (dieInfo.group == 2)
					NetworksecondTeamKills = Instance.secondTeamKills - 1;
			}
			else
			{
				killerInfo.kills++;
				if (killerInfo.group == 1)
					NetworkfirstTeamKills = Instance.firstTeamKills + 1;
				if (killerInfo.group == 2)
					NetworksecondTeamKills = Instance.secondTeamKills + 1;
			}
			clientsInfo[killerAssId] = killerInfo;
			changedClients.Add(killerInfo);
		}

		HttpShipset shipconfig = new HttpShipset(dieInfo.shipConfig);
		float maxPointPerKill = 250;
		// Ship rank sets the total points a kill is worth; an unlisted rank keeps 250.
		switch(shipconfig.GetRank().name)
		{
			case "1":
				maxPointPerKill = 250;
				break;
			case "2":
				maxPointPerKill = 375;
				break;
			case "3":
				maxPointPerKill = 625;
				break;
			case "4":
				maxPointPerKill = 1000;
				break;
			case "5":
				maxPointPerKill = 1500;
				break;
		}
		var ship = BackendManager.GetShip(shipconfig.shipId);
		var shipFighter = BackendManager.GetShipFighter(ship.shipFighterId);
		float maxHpDie = shipFighter.shieldCapacity + shipFighter.hullArmor;
		// Example: rank 3 with shield 300 and hull 200 gives 625 / 500 = 1.25 points per damage
		// point.
		float pointPerDamage = maxPointPerKill / maxHpDie;
		foreach(var attack in disabledSpaceObject.lastAttack)
		{
			// Every entry from the same attacker as the final hit counts as the kill; all others
			// count as assists.
			bool kill = attack.attacker == lastAttack.attacker;

			var attacker = ClientScene.FindLocalObject(attack.attacker);
			if (attacker == null) continue;
			
			NetworkHash128 attackerAssId = attacker.GetComponent<NetworkIdentity>().assetId;
			var info = clientsInfo[attackerAssId];
			var shipset = Instance.shipSetsInfo.ContainsKey(info.connectionId.ToString()) ? Instance.shipSetsInfo[info.connectionId.ToString()] : new ClientShip();
			float pointPerKill = attack.damage * pointPerDamage;
			float crPerKill = attack.damage * pointPerDamage * 2f;
			// Example: damage 200 at 1.25 gives 250 points and 500 credits; the kill bonus raises
			// them to 325 and 650.
			if (kill)
			{
				pointPerKill *= 1.3f;
				crPerKill *= 1.3f;
			}
		
            // for bots
			if (dieInfo.userId[0] == 'b' && dieInfo.userId[1] == 'o' && dieInfo.userId[2] == 't' && dieInfo.userId[3] == '-')
			{
				pointPerKill *= 0.5f;
				crPerKill *= 0.5f;
			}
			// Points get the value before the ship modifiers; exp and credits get it after. With
			// expMod 0.2, 325 points give 390 exp.
			info.points += (int)pointPerKill;
			pointPerKill *= (float)(1 + shipset.expMod);
			crPerKill *= (float)(1 + shipset.crMod);
			info.exp += (int)pointPerKill;
			info.credits += (int)crPerKill;
			clientsInfo[attackerAssId] = info;
			changedClients.Add(info);

			// Local events fire here on the server; the RPCs fire the same events only on the
			// other clients.
			if (kill)
			{
				CallRpcOnKill(attack, (int)pointPerKill, (int)crPerKill);
				if (KillShipEvent != null) KillShipEvent(attack, (int)pointPerKill, (int)crPerKill);
			}
			else
			{
				CallRpcOnAssistKill(attack, (int)pointPerKill, (int)crPerKill);
				if (AssistKillShipEvent != null) AssistKillShipEvent(attack, (int)pointPerKill, (int)crPerKill);
			}
		}

		// The training scene returns before the round-end checks and before the change broadcast
		// below.
		if (SceneManager.GetActiveScene().name == "training-navigation") return;

		if (!m_blockBattle)
		{
			// With maxKillsPerRound 30, BlockBattle runs once either team reaches 25.
			if (firstTeamKills >= ApplicationManager.Instance.maxKillsPerRound-5 || secondTeamKills >= ApplicationManager.Instance.maxKillsPerRound-5)
			{
				BackendManager.BlockBattle();
				m_blockBattle = true;
			}
		}
		if (firstTeamKills >= ApplicationManager.Instance.maxKillsPerRound || secondTeamKills >= ApplicationManager.Instance.maxKillsPerRound)
		{
			int winner = 0;
			if (firstTeamKills > secondTeamKills)
				winner = 1;
			if (secondTeamKills > firstTeamKills)
				winner = 2;
			
			ClientInfo[] infos = new ClientInfo[clientsInfo.Count];
			clientsInfo.Values.CopyTo(infos, 0);
			for (int i = 0; i < infos.Length; i++)
			{
				// The bonus uses the dying ship's maxPointPerKill: a rank-2 ship gives every
				// player 375 exp and 750 credits. The cast to int happens before the doubling.
				infos[i].exp += (int)maxPointPerKill;
				infos[i].credits += (int)maxPointPerKill*2;
				if (infos[i].group == winner)
				{
					infos[i].win = true;
					infos[i].exp = (int)(infos[i].exp * ApplicationManager.Instance.victoryBooster);
					// The winner multiplier covers the base bonus and everything earned in the
					// round. On a draw winner is 0, so no group gets it.
					infos[i].credits = (int)(infos[i].credits * ApplicationManager.Instance.victoryBooster);
				}
				clientsInfo[infos[i].assetId] = infos[i];
			}

		    // The round ends two seconds later; m_blockTimer is set now so that deaths in between
		    // are not scored and cannot end the round again.
		    m_blockTimer = true;
		    // After the delay, the same completion calls as in Update's timer path run.
		    Corousync.Wait(2f, () => { 
				CallRpcCompleteBattle();
				GameNetworking.Instance.StopMatch();
			});
		}

		// Sends the copies of the dying player, the killer and the attackers as they were taken
		// when each was edited above.
		ClientInfo[] updatedData = new ClientInfo[changedClients.Count];
		changedClients.CopyTo(updatedData, 0);
		CallRpcOnClientsChange(updatedData);
	}

	[ClientRpc]
	public void RpcOnClientsChange(ClientInfo[] updatedData)
	{
		if (!isServer)
		{
			foreach(var info in updatedData)
			{
				// Entries whose asset id this client does not know are ignored, but listeners
				// still get the whole array.
				if (clientsInfo.ContainsKey(info.assetId))
				{
					clientsInfo[info.assetId] = info;
				}
			}
			if (ClientsListChangeEvent != null) ClientsListChangeEvent(updatedData);
		}
	}

	[ClientRpc]
	public void RpcOnKill(AttackArgs args, int exp, int cr)
	{
		if (!isServer && KillShipEvent != null) KillShipEvent(args, exp, cr);
	}

	[ClientRpc]
	public void RpcOnAssistKill(AttackArgs args, int exp, int cr)
	{
		if (!isServer && AssistKillShipEvent != null) AssistKillShipEvent(args, exp, cr);
	}

	[ClientRpc]
	public void RpcCompleteBattle()
	{
		// Set on every side, the server included; only the other clients raise
		// CompleteBattleEvent.
		battleIsComplete = true;
		if (!isServer && CompleteBattleEvent != null) CompleteBattleEvent();
	}
	#region Weaver calls
	// UNet's weaver generated these. Server and clients share this process, so an RPC runs directly
	// on the object and a SyncVar setter only stores the value (none of these has a hook). As UNet,
	// an RPC goes out only from the server's spawned object: before SpawnObjects it is dropped.
	public int NetworkfirstTeamKills
	{
		set { firstTeamKills = value; }
	}

	public int NetworksecondTeamKills
	{
		set { secondTeamKills = value; }
	}

	public int Networktimer
	{
		set { timer = value; }
	}

	public void CallRpcCompleteBattle()
	{
		// Called where isServer is false, the wrapper does nothing, so the Rpc body never runs
		// there through it.
		if (!isServer) return;
		RpcCompleteBattle();
	}

	public void CallRpcAddClientInfo(ClientInfo clientInfo)
	{
		if (!isServer) return;
		RpcAddClientInfo(clientInfo);
	}

	public void CallRpcRemoveClientInfo(int connectionId)
	{
		if (!isServer) return;
		RpcRemoveClientInfo(connectionId);
	}

	public void CallRpcOnKill(AttackArgs args, int exp, int cr)
	{
		if (!isServer) return;
		RpcOnKill(args, exp, cr);
	}

	public void CallRpcOnAssistKill(AttackArgs args, int exp, int cr)
	{
		if (!isServer) return;
		RpcOnAssistKill(args, exp, cr);
	}

	public void CallRpcOnClientsChange(ClientInfo[] updatedData)
	{
		if (!isServer) return;
		RpcOnClientsChange(updatedData);
	}
	#endregion
}
