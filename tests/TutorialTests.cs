using NUnit.Framework;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using State = TutorialMission.TutorialState;

/// <summary>
/// The first run's tutorial through the start's scenes, driven by console input as a player would type it.
/// </summary>
public class TutorialTests
{
	[SetUp]
	public void CleanWorld()
	{
		PlayerBattleTests.Clean();
	}

	[TearDown]
	public void StopTheRun()
	{
		PlayerBattleTests.Clean();
	}

	/// <summary>
	/// Loads init with no "tutorial" preference and runs until the player's ship and HUD are out. The battle tests fire
	/// by hand (key Space), the setting's other choice, so shots go only where aimed; the tutorial's test keeps the
	/// game's default, auto-fire.
	/// </summary>
	public static TutorialMission StartTutorial(int autoShooting = 0)
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("auto-shooting", autoShooting);
		SceneManager.LoadScene("init");
		for (int frame = 0; frame < 600 && (HUDController.Instance == null || PlayerInput.Instance == null); frame++)
		{
			EngineLoop.RunFrame();
		}
		Assert.AreEqual("training-navigation", SceneManager.GetActiveScene().name);
		Assert.IsNotNull(PlayerInput.Instance, "the player's ship is spawned");
		return Object.FindObjectsOfType<TutorialMission>()[0];
	}

	/// <summary>Runs frames, typing what the step asks for, until the mission reaches the given state.</summary>
	public static void Play(TutorialMission mission, State until, int maxFrames)
	{
		for (int frame = 0; frame < maxFrames && mission != null && mission.currentState < until; frame++)
		{
			Type(mission, frame);
			EngineLoop.RunFrame();
		}
		Transform marked = TutorialConsoleScreen.Marked(mission);
		Assert.IsTrue(mission == null || mission.currentState >= until, "stalled at " + (mission == null ? "" : mission.currentState.ToString())
			+ (marked == null ? "" : string.Format(" by {0} at {1:F0} m, hull {2:F0}", marked.name, Vector3.Distance(marked.position, PlayerInput.Instance.spaceShip.transform.position), marked.GetComponent<SpaceObject>().currentHullArmor)));
	}

	// What the typing has set so far: the step whose throttle is set, and whether the ship is stopped for the dogfight.
	static State s_throttleState;
	static bool s_stopped;

	/// <summary>
	/// Types what the current step asks for, as a player reading the console screen would. The finger held on the
	/// cursor (`hud-cursor Follow`, typed once) does the steering.
	/// </summary>
	public static void Type(TutorialMission mission, int frame)
	{
		switch (mission.currentState)
		{
			case State.changingThrottle:
			case State.navigationProcess:
			case State.toFiringRangeProcess:
			case State.attackingTheTarget:
				if (s_throttleState != mission.currentState)
				{
					s_throttleState = mission.currentState;
					ConsoleDevice.Enqueue("hud-throttle Drag 0 216");
				}
				// The dogfight: once the marker (printed every second) shows the target within 450 m, stop and let it come.
				Transform marked = TutorialConsoleScreen.Marked(mission);
				if (mission.currentState == State.attackingTheTarget && !s_stopped && frame % 60 == 0 && marked != null
					&& Vector3.Distance(marked.position, PlayerInput.Instance.spaceShip.transform.position) < 450f)
				{
					s_stopped = true;
					ConsoleDevice.Enqueue("hud-throttle Drag 0 -216");
				}
				break;
			case State.changingForsage:
				ConsoleDevice.Enqueue("key LeftShift");
				break;
			case State.weaponsReloadingProcess:
				if (frame % 60 == 0)
					ConsoleDevice.Enqueue("weapon-marker(Clone) Reload");
				break;
			case State.changingDirection:
			case State.attackTheTarget:
				break;
			default:
				ConsoleDevice.Enqueue("action-button OnButtonPressed");
				break;
		}
	}

	[Test]
	public void TheTutorialRunsFromConsoleInputToTheStartScreen()
	{
		TutorialMission mission = StartTutorial(1);
		s_throttleState = State.welcome;
		s_stopped = false;
		ConsoleDevice.Enqueue("hud-cursor Follow");
		Play(mission, State.finish, 20000);
		ConsoleDevice.Enqueue("action-button OnButtonPressed");
		for (int frame = 0; frame < 600 && SceneManager.GetActiveScene().name != "start-screen"; frame++)
		{
			EngineLoop.RunFrame();
		}
		Assert.AreEqual("start-screen", SceneManager.GetActiveScene().name);
		Assert.AreEqual("true", PlayerPrefs.GetString("tutorial"));
		Assert.IsFalse(NetworkServer.active, "the host is stopped");
	}
}
