using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using static Frames;

/// <summary>
/// The dedicated battle host through the start's scenes against the server stand-ins: a round of bots from the
/// command line to the pushed results, and the scoring rules and bot respawn the round rests on.
/// </summary>
public class BattleHostTests
{
	const int Port = 7777;

	[TearDown]
	public void Clean()
	{
		if (GameNetworking.Instance != null && NetworkServer.active)
		{
			GameNetworking.Instance.StopHost();
		}
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			if (go.transform.parent == null && go.GetComponent<UnityMainThreadDispatcher>() == null)
			{
				UnityEngine.Object.Destroy(go);
			}
		}
		EngineLoop.RunFrame();
		EngineLoop.RunFrame();
	}

	/// <summary>Starts the process as its launcher would, and runs until the five bots are out.</summary>
	void StartHost(int battleTime, bool freezeBots)
	{
		Clean();
		string[] saved = Startup.arguments;
		Startup.arguments = saved.Concat(new[] { "-server", "-map", "abandoned-mine-base", "-port", Port.ToString(), "-rank", "1", "-battletime", battleTime.ToString() }).ToArray();
		try
		{
			SceneManager.LoadScene("boot");
			RunUntil(() => LevelManager.Instance != null && AIShipFighter.bots.Count == 5 && AIShipFighter.bots.Values.Cast<GameObject>().All(bot => bot != null), 20000);
		}
		finally
		{
			Startup.arguments = saved;
		}
		Assert.IsTrue(ApplicationManager.Instance.isServer);
		Assert.AreEqual(Port, NetworkManager.singleton.networkPort);
		if (freezeBots)
		{
			// Held still and silent, so that only the test's own hits score.
			foreach (GameObject bot in AIShipFighter.bots.Values)
			{
				bot.GetComponent<AIShipFighter>().enabled = false;
			}
		}
	}

	static void RunFor(float seconds)
	{
		float end = Time.time + seconds;
		RunUntil(() => Time.time >= end, 100000);
	}

	static SpaceShipFighter Bot(int connectionId)
	{
		return ((GameObject)AIShipFighter.bots[connectionId]).GetComponent<SpaceShipFighter>();
	}

	static ClientInfo Info(int connectionId)
	{
		return LevelManager.Instance.GetClientInfo(NetworkHash128.Parse("player-ship " + connectionId));
	}

	/// <summary>A hit as a charge reports it to the host.</summary>
	static void Hit(int attacker, int victim, float damage)
	{
		Bot(attacker).networkBehaviour.CmdDamage(new AttackArgs
		{
			attacker = Bot(attacker).networkBehaviour.netId,
			receiver = Bot(victim).networkBehaviour.netId,
			damage = damage,
			attackDirection = Vector3.forward
		});
	}

	/// <summary>
	/// A hit of the given damage, then a finishing blow. The death is scored before the blow that caused it is
	/// added to the victim's attacks, so the hit before it names the killer and is what the kill pays for.
	/// </summary>
	static void Kill(int attacker, int victim, float damage)
	{
		Hit(attacker, victim, damage);
		Hit(attacker, victim, 5000f);
	}

	static int PushedBattles()
	{
		return StandIns.State()["battlesPushed"].AsArray().Count;
	}

	static bool Blocked()
	{
		return StandIns.State()["matchmaking"]["blockedPorts"].AsArray().Any(port => (int)port == Port);
	}

	[Test]
	public void HostRunsABotRoundFromTheCommandLineToThePushedResults()
	{
		int pushed = PushedBattles();
		int logged = Logger.log.Length;
		StartHost(20, false);
		Assert.AreEqual("abandoned-mine-base", SceneManager.GetActiveScene().name);
		Assert.AreEqual(1, ApplicationManager.Instance.rank);

		// At 30% of the time left the matchmaking stand-in closes the battle to new joins.
		RunUntil(() => LevelManager.Instance.timer < 20 * 0.3f - 1f, 100000);
		RunUntil(Blocked, 20000);
		Assert.Greater(AIShipFighter.bots.Values.Cast<GameObject>().Sum(bot => bot.GetComponent<SpaceShipFighter>().weapons.Count(w => w != null && w.currentHeating > 0f)), 0, "the bots fire");

		RunUntil(() => Logger.log.ToString(logged, Logger.log.Length - logged).Contains("ApplicationManager: quit"), 20000);
		Assert.IsTrue(LevelManager.battleIsComplete);
		// The round's results reached the backend once; bots are not characters, so they carry no entries.
		Assert.AreEqual(pushed + 1, PushedBattles());
		Assert.AreEqual(0, StandIns.State()["battlesPushed"].AsArray().Last().AsArray().Count);
		Assert.IsFalse(Blocked(), "the pushed round opens the battle again");
	}

	[Test]
	public void FlyBySoundsOnTheHostWhereNoPlayerListens()
	{
		StartHost(600, true);
		Bot(7).spaceShipPhysicalBasedModel.rigidBody.velocity = new Vector3(0f, 0f, 100f);
		EngineLoop.RunFrame();
		// A fast ship passes another's trigger, and a pilot's projectile a dynamic object: the host has no local player.
		Bot(6).GetComponentInChildren<SFXNear>(true).OnTriggerEnter(Bot(7).GetComponent<Collider>());
		GameObject sound = new GameObject("projectile-sound");
		sound.SetActive(false);
		SFXBulletNear near = sound.AddComponent<SFXBulletNear>();
		near.projectile = new GameObject("projectile").AddComponent<Projectile>();
		near.projectile.owner = Bot(7);
		GameObject dynamic = new GameObject("dynamic");
		dynamic.layer = 15;
		near.OnTriggerEnter(dynamic.AddComponent<SphereCollider>());
	}

	[Test]
	public void KillAndAssistAreScoredByDamageShare()
	{
		StartHost(600, true);
		// 6, 8 and 10 fly for team 2; 7 and 9 for team 1. A scout holds 800 shield and 1000 hull; at rank 1 a whole
		// ship is worth 250 points, shared by damage, the killer's share raised by 30% and halved for a bot.
		Hit(9, 6, 500f);
		Kill(7, 6, 500f);

		Assert.IsFalse(Bot(6).enabled, "the victim is out");
		Assert.AreEqual(1, Info(6).deaths);
		Assert.AreEqual(1, Info(7).kills);
		Assert.AreEqual(0, Info(9).kills);
		Assert.AreEqual(1, LevelManager.Instance.firstTeamKills);
		Assert.AreEqual(0, LevelManager.Instance.secondTeamKills);
		Assert.AreEqual((int)(500f * 250f / 1800f * 1.3f * 0.5f), Info(7).points);
		Assert.AreEqual((int)(500f * 250f / 1800f * 2f * 1.3f * 0.5f), Info(7).credits);
		Assert.AreEqual((int)(500f * 250f / 1800f * 0.5f), Info(9).points);
		Assert.AreEqual((int)(500f * 250f / 1800f * 2f * 0.5f), Info(9).credits);

		// A team kill costs the killer a kill and the team a point.
		Kill(10, 8, 100f);
		Assert.AreEqual(-1, Info(10).kills);
		Assert.AreEqual(-1, LevelManager.Instance.secondTeamKills);
	}

	/// <summary>Signs a pilot in at the backend stand-in: its token and its character's id.</summary>
	static string[] SignIn(string user)
	{
		using (var http = new System.Net.Http.HttpClient())
		{
			var form = new System.Net.Http.FormUrlEncodedContent(new[] { KeyValuePair.Create("userId", user), KeyValuePair.Create("authCode", user), KeyValuePair.Create("userName", user) });
			var auth = System.Text.Json.Nodes.JsonNode.Parse(http.PostAsync(StandIns.backend + "/auth", form).Result.Content.ReadAsStringAsync().Result);
			var character = StandIns.State()["characters"].AsArray().First(c => (string)c["accessToken"] == (string)auth["accessToken"]);
			return new[] { (string)auth["accessToken"], (string)auth["verifyToken"], (string)character["character"]["_id"] };
		}
	}

	[Test]
	public void APlayerJoinsOnlyAsTheCharacterOfItsToken()
	{
		StartHost(600, true);
		string[] pilot = SignIn("pilot-a"), other = SignIn("pilot-b");
		// The joining client's sync message, as AddPlayerProcess sends it: its own character is taken.
		NetworkConnection conn = GameNetworking.Instance.client.connection;
		conn.Send(GameNetworking.GameServerMsgType.PlayersSyncData, new GameNetworking.PlayersData { userId = pilot[2], accessToken = pilot[0], verifyToken = pilot[1] });
		RunUntil(() => Info(1).userId == pilot[2], 600);

		// Another's id with its own token is refused.
		int logged = Logger.log.Length;
		conn.Send(GameNetworking.GameServerMsgType.PlayersSyncData, new GameNetworking.PlayersData { userId = other[2], accessToken = pilot[0], verifyToken = pilot[1] });
		RunUntil(() => Logger.log.ToString(logged, Logger.log.Length - logged).Contains("Cant get player info"), 600);
		Assert.AreEqual(pilot[2], Info(1).userId);
	}

	[Test]
	public void AHitThroughAShieldThatTakesDoubleDamageCarriesTheRestToTheHull()
	{
		StartHost(600, true);
		// 500 counts as 1000 against the 800 shield: the 200 left over is 100 of the hit, and the hull takes it.
		Bot(6).shieldDamageFactor = 2f;
		Hit(7, 6, 500f);
		Assert.AreEqual(0f, Bot(6).currentShieldCapacity);
		Assert.AreEqual(Bot(6).hullArmor - 100f, Bot(6).currentHullArmor, 0.01f);
	}

	[Test]
	public void RoundEndsOnTimeWithTheEndAndVictoryBonus()
	{
		StartHost(3, true);
		Kill(7, 6, 500f);
		int killerExp = Info(7).exp, killerCredits = Info(7).credits;
		RunUntil(() => LevelManager.battleIsComplete, 1000);

		// Everyone gets 250 exp and 500 CR; the team with more kills gets it all times 1.3.
		Assert.IsTrue(Info(7).win);
		Assert.AreEqual((int)((killerExp + 250) * 1.3f), Info(7).exp);
		Assert.AreEqual((int)((killerCredits + 500) * 1.3f), Info(7).credits);
		Assert.IsTrue(Info(9).win);
		Assert.IsFalse(Info(6).win);
		Assert.AreEqual(250, Info(6).exp);
		Assert.AreEqual(500, Info(6).credits);
	}

	[Test]
	public void KillLimitEndsTheRoundOnceEvenWithDeathsInItsLastSeconds()
	{
		StartHost(600, true);
		ApplicationManager.Instance.maxKillsPerRound = 1;
		int pushed = PushedBattles();
		int logged = Logger.log.Length;
		Kill(7, 6, 500f);
		// The limit pays the rank's kill value (250 exp, 500 CR) to all, the winners times 1.3.
		int killExp = (int)(500f * 250f / 1800f * 1.3f * 0.5f);
		Assert.AreEqual((int)((killExp + 250) * 1.3f), Info(7).exp);
		Assert.IsTrue(Info(7).win);
		Assert.AreEqual(250, Info(8).exp);

		// A death before the round closes two seconds later is not scored, and does not pay or end it again.
		Kill(9, 8, 500f);
		Assert.AreEqual(0, Info(9).kills);
		Assert.AreEqual((int)((killExp + 250) * 1.3f), Info(7).exp);
		Assert.AreEqual(250, Info(8).exp);
		RunUntil(() => Logger.log.ToString(logged, Logger.log.Length - logged).Contains("ApplicationManager: quit"), 20000);
		RunFor(3f);
		Assert.IsTrue(LevelManager.battleIsComplete);
		Assert.AreEqual(pushed + 1, PushedBattles());
	}

	[Test]
	public void ADestroyedBotRespawnsAtItsSpawnPointTenSecondsLater()
	{
		StartHost(600, true);
		object killed = AIShipFighter.bots[6];
		Kill(7, 6, 500f);
		RunFor(9f);
		Assert.AreSame(killed, AIShipFighter.bots[6]);

		// The bot test reads the "bot-" id, so every bot comes back, whatever its name.
		RunUntil(() => !ReferenceEquals(killed, AIShipFighter.bots[6]), 600);
		SpaceShipFighter respawned = Bot(6);
		Assert.IsTrue(respawned.enabled);
		Assert.AreEqual(respawned.hullArmor, respawned.currentHullArmor);
		Assert.AreEqual(2, respawned.objectGroup);
		Assert.AreEqual("bot-Raven", Info(6).userId);
		Assert.AreEqual(1, Info(6).deaths, "the score is kept");
		Assert.Less(Vector3.Distance(LevelManager.Instance.spawnPoints[5].position, respawned.transform.position), 50f);
	}
}
