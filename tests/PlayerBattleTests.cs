using System;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using static Frames;

/// <summary>
/// The player's side of a host-mode battle (the game hosting its own battle, as on the first run's training map):
/// flight, weapons and hits, the radar lock, kits, death and respawn, and the match end.
/// </summary>
public class PlayerBattleTests
{
	SpaceShipFighter player;

	[SetUp]
	public void StartBattle()
	{
		Clean();
		TutorialTests.StartTutorial();
		player = PlayerInput.Instance.spaceShip;
		// A round runs (the tutorial's host starts none): kills and deaths are scored, of a signed-in pilot.
		RunUntil(() => LevelManager.Instance.isServer, 120);
		NetworkHash128 key = NetworkHash128.Parse("player-ship 1");
		ClientInfo info = LevelManager.Instance.clientsInfo[key];
		info.userId = "pilot";
		LevelManager.Instance.clientsInfo[key] = info;
		LevelManager.Instance.StartBattle();
	}

	[TearDown]
	public void StopBattle()
	{
		Clean();
	}

	/// <summary>Stops a host left running and ends the earlier client run.</summary>
	public static void Clean()
	{
		if (GameNetworking.Instance != null && NetworkServer.active)
		{
			GameNetworking.Instance.StopHost();
		}
		ClientTests.Clean();
	}

	/// <summary>An enemy fighter held still at the given point, as a target.</summary>
	static SpaceShipFighter Enemy(Vector3 position)
	{
		SpaceShipFighter enemy = GameNetworking.Instance.SpawnBot("enemy", AIShipFighter.firstRankShipConfig[0], 2, position, Quaternion.identity);
		enemy.GetComponent<AIShipFighter>().enabled = false;
		enemy.SetThrottle(0f);
		// Heavy drag stops it, and the hits' knockback, at once.
		enemy.spaceShipPhysicalBasedModel.rigidBody.drag = 100f;
		return enemy;
	}

	[Test]
	public void TheShipFliesOnTheThrottleAndTheAfterburner()
	{
		ConsoleDevice.Enqueue("hud-throttle Drag 0 216");
		RunUntil(() => player.transform.position.z > 100f, 600);
		Assert.Greater(player.spaceShipPhysicalBasedModel.GetLocalVelocity().z, 50f);
		// The camera follows the ship.
		Assert.Less(Vector3.Distance(PlayerCameraController.Instance.transform.position, player.transform.position), 30f);

		float fuel = player.currentFuel;
		float speed = player.spaceShipPhysicalBasedModel.GetLocalVelocity().z;
		ConsoleDevice.Enqueue("key LeftShift");
		RunUntil(() => player.currentFuel < fuel, 120);
		RunUntil(() => player.spaceShipPhysicalBasedModel.GetLocalVelocity().z > speed * 1.3f, 300);

		// Steering: a drag to the right turns the ship to the right.
		ConsoleDevice.Enqueue("hud-cursor Drag 60 0");
		RunUntil(() => player.transform.forward.x > 0.1f, 600);
	}

	[Test]
	public void ShotsHitDamageAndKillAnEnemy()
	{
		SpaceShipFighter enemy = Enemy(new Vector3(0f, 0f, 400f));
		float armor = enemy.currentHullArmor;
		float shield = enemy.currentShieldCapacity;
		RunUntil(() => enemy.currentShieldCapacity < shield, 300, each: () => ConsoleDevice.Enqueue("key Space"));
		RunUntil(() => !enemy.enabled, 3000, each: () => ConsoleDevice.Enqueue("key Space"));
		Assert.LessOrEqual(enemy.currentHullArmor, 0f);
		// The host scores the kill for the player.
		ClientInfo info = LevelManager.Instance.GetClientInfo(NetworkHash128.Parse("player-ship 1"));
		Assert.AreEqual(1, info.kills);
	}

	[Test]
	public void WithAutoShootingTheShipFiresOnALockedEnemyUnderTheCrosshair()
	{
		// The game's default, which these tests turn off; Init reads it again.
		PlayerPrefs.SetInt("auto-shooting", 1);
		PlayerInput.Instance.Init();
		SpaceShipFighter enemy = Enemy(new Vector3(0f, 0f, 400f));
		float shield = enemy.currentShieldCapacity;
		RunUntil(() => enemy.currentShieldCapacity < shield, 600);
	}

	[Test]
	public void TheRadarLocksAnEnemyAheadPastTheTrainingTargets()
	{
		// The scene's training targets are registered space objects that are not fighters.
		Assert.IsTrue(SpaceObject.spaceObjects.Count > 2);
		SpaceShipFighter enemy = Enemy(new Vector3(0f, 0f, 600f));
		RunUntil(() => player.currentTarget == enemy, 300);
		Assert.AreSame(enemy, player.GetRadar().currentTarget);
		// E picks the target afresh.
		ConsoleDevice.Enqueue("key E");
		EngineLoop.RunFrame();
		RunUntil(() => player.currentTarget == enemy, 300);
	}

	[Test]
	public void TheHudShowsTheFireRangeWhileEitherGunIsOnTheEnemyAndATapClearsTheMarkers()
	{
		// The two fixed guns sit 1.5 m either side of the axis: an enemy 6 m to the left is under the left one's crosshair alone.
		Enemy(new Vector3(-6f, 0f, 400f));
		RunUntil(() => player.weapons[0].GetTargetIsUnderCrosshair(), 300);
		Assert.IsFalse(player.weapons[1].GetTargetIsUnderCrosshair());
		EngineLoop.RunFrame();
		Assert.IsTrue(HUDController.Instance.weaponAnimAnimator.GetBool("Locked"));

		// The markers' parameterless DestroyMarker, as a button would call it.
		Assert.Greater(HUDMarkersController.markers.Count, 0);
		ConsoleDevice.Enqueue("hud-markers DestroyMarker");
		EngineLoop.RunFrame();
		foreach (System.Collections.DictionaryEntry marker in HUDMarkersController.markers)
		{
			Assert.IsTrue((HUDTargetMarker)marker.Value == null);
		}
	}

	[Test]
	public void AnAfterburnerPressedAgainIsCancelledWhole()
	{
		ConsoleDevice.Enqueue("key LeftShift");
		RunUntil(() => player.forsage, 60);
		float fuel = player.currentFuel;
		ConsoleDevice.Enqueue("key LeftShift");
		RunUntil(() => player.currentFuel < fuel - 10f, 60);
		// A tutorial step stops the ship at once, the burn or not.
		PlayerInput.Instance.SetThrottleForce(0f);
		float end = Time.time + player.spaceShipPhysicalBasedModel.forsageTime + 0.5f;
		RunUntil(() => Time.time > end, 600);
		Assert.IsFalse(player.forsage);
		Assert.AreEqual(0f, player.throttle);
	}

	[Test]
	public void AnAutomaticTurretTakesTheNearestEnemyPastTheTrainingTargetsAndDropsItWhenItIsOut()
	{
		SpaceShipFighter enemy = Enemy(new Vector3(0f, 0f, 600f));
		// The turret aims the gun in the sight's place.
		enemy.GetComponentInChildren<SightingSystem>().enabled = false;
		Weapon gun = enemy.weapons[0];
		WeaponAutomaticTurret turret = gun.gameObject.AddComponent<WeaponAutomaticTurret>();
		typeof(WeaponAutomaticTurret).GetField("weapon", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(turret, gun);
		RunUntil(() => gun.target == player, 60);
		player.ApplyDamage(new AttackArgs { damage = player.shieldCapacity + player.hullArmor, receiver = player.networkBehaviour.netId });
		RunUntil(() => !ReferenceEquals(gun.target, player), 60);
	}

	/// <summary>Exceptions the game logs while the action runs.</summary>
	static string Errors(Action run)
	{
		string errors = "";
		Application.LogCallback onLog = (condition, stack, type) => errors += type == LogType.Exception ? condition + stack + "\n" : "";
		Application.logMessageReceived += onLog;
		try
		{
			run();
		}
		finally
		{
			Application.logMessageReceived -= onLog;
		}
		return errors;
	}

	static ForceShield Shield()
	{
		GameObject shell = new GameObject("shield");
		shell.AddComponent<MeshFilter>().sharedMesh = PlayerInput.Instance.spaceShip.GetComponentInChildren<ForceShield>().GetComponent<MeshFilter>().sharedMesh;
		shell.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("FXV/FXVShield"));
		ForceShield shield = shell.AddComponent<ForceShield>();
		shield.renderSides = ForceShield.FXVRenderSidesOptions.OUTSIDE_AND_INSIDE;
		return shield;
	}

	[Test]
	public void EffectsStartOnTheirOwnRenderersAndOnAnyShipAndShieldsKeepTheirInsideFaces()
	{
		string errors = Errors(() =>
		{
			GameObject gate = new GameObject("gate");
			gate.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
			gate.AddComponent<FXGateHalo>().speed = 1f;
			// A ship of the plain kind, not a fighter, with its animations.
			GameObject hull = new GameObject("hull");
			SpaceShipAnimations animations = hull.AddComponent<SpaceShipAnimations>();
			typeof(SpaceShipAnimations).GetField("shipAnimator", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(animations, hull.AddComponent<Animator>());
			typeof(SpaceShipAnimations).GetField("shpaceShip", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(animations, hull.AddComponent<SpaceShip>());

			// A shield goes, and another of the same mesh comes.
			ForceShield first = Shield();
			EngineLoop.RunFrame();
			UnityEngine.Object.Destroy(first.gameObject);
			EngineLoop.RunFrame();
			ForceShield second = Shield();
			EngineLoop.RunFrame();
			Assert.IsTrue(second.transform.Find("inside").GetComponent<MeshFilter>().sharedMesh != null, "the inside mesh is there");
			Assert.AreNotEqual(Vector2.zero, gate.GetComponent<MeshRenderer>().material.GetTextureOffset("_MainTex"), "the halo scrolls");
		});
		Assert.AreEqual("", errors);
	}

	[Test]
	public void ARepairKitRestoresTheHullOnTheHostsCopy()
	{
		// A signed-in pilot with a kit (the stand-in backend does not know this one: the kit is used all the same).
		typeof(BackendManager).GetProperty("auth").SetValue(null, new HttpAuth { accessToken = "pilot", verifyToken = "pilot" });
		UserManager.Instance.userInfo.repairskit = 1;
		// The kit buttons show in every battle but the tutorial.
		HUDController.Instance.consumbalesList.gameObject.SetActive(true);
		player.ApplyDamage(new AttackArgs { damage = player.shieldCapacity + 500f, receiver = player.networkBehaviour.netId });
		float hull = player.currentHullArmor;
		Assert.Less(hull, player.hullArmor);
		ConsoleDevice.Enqueue("hud-repair-kit Use");
		RunUntil(() => player.currentHullArmor > hull + 100f, 600);

		// Another player's ship on the host gets the manager that applies a kit there too.
		SpaceShipFighter other = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(new HttpShipset(LevelManager.Instance.GetClientInfo(NetworkHash128.Parse("player-ship 1")).shipConfig), ResourceBuildManager.BuildType.network);
		other.objectGroup = 2;
		other.gameObject.AddComponent<SpaceShipNetworkBehaviour>().owner = other;
		other.gameObject.AddComponent<NetworkTransformSync>().Init(new Vector3(0f, 0f, 300f), Quaternion.identity);
		other.SetupTransform(new Vector3(0f, 0f, 300f), Quaternion.identity);
		NetworkServer.Spawn(other.gameObject, NetworkHash128.Parse("player-ship 3"));
		Assert.IsNotNull(other.GetComponent<ConsumablesManager>());
		other.ApplyDamage(new AttackArgs { damage = other.shieldCapacity + 500f, receiver = other.networkBehaviour.netId });
		hull = other.currentHullArmor;
		// The kit's RPC comes in on a later frame.
		EngineLoop.RunFrame();
		other.networkBehaviour.RpcConsumable((int)ConsumableType.Repair);
		RunUntil(() => other.currentHullArmor > hull + 100f, 600);

		// The backend refused the pilot's spend: the refusal frees the kits, and a shield kit can be used.
		UserManager.Instance.userInfo.shieldkit = 1;
		ConsumablesManager kits = player.GetComponent<ConsumablesManager>();
		RunUntil(() => kits.GetConsumableEffect(ConsumableType.ShieldCharge) != null, 600, "a shield kit used", () => ConsoleDevice.Enqueue("hud-shield-kit Use"));
	}

	[Test]
	public void AnEnemyShootsThePlayerDownAndThePlayerRespawns()
	{
		// The player's next ship carries a Hull Optimization in its empty subsystem slot.
		NetworkHash128 key = NetworkHash128.Parse("player-ship 1");
		ClientInfo info = LevelManager.Instance.clientsInfo[key];
		HttpShipset shipset = new HttpShipset(info.shipConfig);
		shipset.subsystems[2] = "58b200000000000000000006";
		info.shipConfig = shipset.ToNetworkShipset();
		LevelManager.Instance.clientsInfo[key] = info;

		SpaceShipFighter enemy = GameNetworking.Instance.SpawnBot("enemy", AIShipFighter.firstRankShipConfig[0], 2, new Vector3(0f, 0f, 800f), Quaternion.Euler(0f, 180f, 0f));
		float shield = player.currentShieldCapacity;
		RunUntil(() => player.currentShieldCapacity < shield, 1800);
		// The rest of the way down at once, as the host applies a hit.
		player.ApplyDamage(new AttackArgs { damage = player.shieldCapacity + player.hullArmor, attacker = enemy.networkBehaviour.netId, receiver = player.networkBehaviour.netId });
		Assert.IsFalse(player.enabled);
		// The HUD goes and the death camera shows.
		RunUntil(() => HUDController.Instance == null && HandheldCameraController.Instance.gameObject.activeSelf, 60);
		RunUntil(() => SpaceShipNetworkBehaviour.Local != null && SpaceShipNetworkBehaviour.Local.owner != player && HUDController.Instance != null, 900);
		SpaceShipFighter respawned = SpaceShipNetworkBehaviour.Local.owner;
		Assert.AreEqual(respawned.hullArmor, respawned.currentHullArmor);
		Assert.Less(respawned.transform.position.magnitude, 1f, "at the player's spawn point");
		// The flown mass is the lightened one.
		Assert.IsNotNull(respawned.GetComponentInChildren<HullOptimization>());
		Assert.AreEqual(respawned.mass, respawned.spaceShipPhysicalBasedModel.rigidBody.mass, 0.001f);
		Assert.Less(respawned.mass, player.mass);
	}

	[Test]
	public void AtTheMatchEndThePlayerIsTakenBackToTheHangar()
	{
		// The host ends the round and goes away, as a battle host quits after it.
		LevelManager.Instance.CallRpcCompleteBattle();
		Assert.IsTrue(LevelManager.battleIsComplete);
		GameNetworking.Instance.StopServer();
		RunUntil(() => SceneManager.GetActiveScene().name == "hangar", 600);
		Assert.IsFalse(GameNetworking.Instance.isNetworkActive);
	}
}

/// <summary>
/// The battle search from the hangar against the matchmaking stand-in. Its answer names a battle host in another
/// process, which the one-process UNet stand-in cannot reach: the client takes the refused-connection path.
/// </summary>
public class BattleSearchTests
{
	[SetUp]
	public void EnterHangar()
	{
		PlayerBattleTests.Clean();
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString("tutorial", "true");
		PlayerPrefs.SetInt("PrivacyPolicy", 1);
		bool processed = false;
		Action onProcessed = () => processed = true;
		Hangar.onDataProcessComplete += onProcessed;
		// A fresh process's first entry of the hangar, which fetches the player's data.
		typeof(Hangar).GetField("isFirstLaunch", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, true);
		SceneManager.LoadScene("boot");
		RunUntil(() => processed && SceneManager.GetActiveScene().name == "hangar" && BattlesClient.Instance.Connected
			&& GameObject.Find("UIGlobalOverlayProcessing").GetComponent<CanvasGroup>().alpha == 0f, 6000);
		Hangar.onDataProcessComplete -= onProcessed;
	}

	[TearDown]
	public void Leave()
	{
		PlayerBattleTests.Clean();
	}

	static int Matchmaking(string count)
	{
		return (int)StandIns.State()["matchmaking"][count];
	}

	[Test]
	public void TheSearchIsSentToTheBattleTheHostCannotBeReachedAndTheHangarComesBack()
	{
		GameObject hangarUi = GameObject.FindWithTag("hangarui");
		ConsoleDevice.Enqueue("game-search Search");
		// The join answer names the battle: the hangar UI goes and the client connects, and is refused.
		RunUntil(() => GameNetworking.Instance.battleServerConnectionRequest && !hangarUi.activeSelf, 600);
		Assert.AreEqual(7777, GameNetworking.Instance.networkPort);
		Assert.AreEqual(1, Matchmaking("playersInBattles"));
		UIGlobalDialogWindow dialog = GameObject.Find("UIGlobalDialogWindow").GetComponent<UIGlobalDialogWindow>();
		RunUntil(() => dialog.isOpen && dialog.GetComponent<CanvasGroup>().alpha == 1f, 600);
		Assert.AreEqual(I2.Loc.LocalizationManager.GetTermTranslation("cant-connect-to-battle"), dialog.contentText.text);

		ConsoleDevice.Enqueue("UIGlobalDialogWindow OnActionButton");
		RunUntil(() => hangarUi.activeSelf && !UIGameSearchWindow.Instance.isOpen && Matchmaking("playersInBattles") == 0, 600);
		Assert.IsFalse(GameNetworking.Instance.battleServerConnectionRequest);
		Assert.AreEqual("hangar", SceneManager.GetActiveScene().name);
	}

	[Test]
	public void CancelLeavesTheQueue()
	{
		// With the battle closed to new joins the player waits in the queue; Escape cancels the search.
		Block("battle=7777");
		try
		{
			ConsoleDevice.Enqueue("game-search Search");
			RunUntil(() => UIGameSearchWindow.Instance.GetComponent<CanvasGroup>().alpha == 1f && Matchmaking("playersInQueue") == 1, 300);
			ConsoleDevice.Enqueue("key Escape");
			RunUntil(() => !UIGameSearchWindow.Instance.isOpen && Matchmaking("playersInQueue") == 0, 300);
			Assert.AreEqual(0, Matchmaking("playersInBattles"));
			Assert.IsNull(GameNetworking.Instance.client, "no connection to a battle");
			Assert.IsTrue(GameObject.FindWithTag("hangarui").activeSelf);
		}
		finally
		{
			// A round's results open the battle again.
			Post(StandIns.backend + "/battle", "battles=[]");
		}
	}

	static void Block(string form)
	{
		Post("http://127.0.0.1:" + StandIns.blockPort + "/", form);
	}

	static void Post(string url, string form)
	{
		using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
		{
			http.PostAsync(url, new System.Net.Http.StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
		}
	}
}
