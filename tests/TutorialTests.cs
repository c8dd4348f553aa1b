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

	/// <summary>Loads init with no "tutorial" preference and runs until the player's ship and HUD are out.</summary>
	public static TutorialMission StartTutorial()
	{
		PlayerPrefs.DeleteAll();
		// The player fires by hand (key Space), the setting's other choice, so shots go only where aimed.
		PlayerPrefs.SetInt("auto-shooting", 0);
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

	// What the typing has set so far: the step whose throttle is set, and whether the ship is closing in.
	static State s_throttleState;
	static bool s_extending;

	/// <summary>Types what the current step asks for, as a player reading the console screen would.</summary>
	public static void Type(TutorialMission mission, int frame)
	{
		Transform marked = TutorialConsoleScreen.Marked(mission);
		switch (mission.currentState)
		{
			case State.changingThrottle:
			case State.navigationProcess:
			case State.toFiringRangeProcess:
				if (s_throttleState != mission.currentState)
				{
					s_throttleState = mission.currentState;
					ConsoleDevice.Enqueue("hud-throttle Drag 0 216");
				}
				break;
			case State.changingForsage:
				ConsoleDevice.Enqueue("key LeftShift");
				break;
			case State.attackingTheTarget:
				// The training bot engages a ship that comes into its area: the player flies in at full throttle, then
				// stops and lets it come head on, and fires while the aim point is under the nose.
				Transform ship = PlayerInput.Instance.spaceShip.transform;
				float distance = marked == null ? 0f : Vector3.Distance(marked.position, ship.position);
				bool far = distance > 450f;
				if (s_throttleState != mission.currentState || far != s_extending)
				{
					s_throttleState = mission.currentState;
					s_extending = far;
					ConsoleDevice.Enqueue(far ? "hud-throttle Drag 0 216" : "hud-throttle Drag 0 -216");
				}
				if (marked != null && Vector3.Angle(ship.forward, TutorialConsoleScreen.AimPoint(marked) - ship.position) < 1.5f && distance < 500f)
					ConsoleDevice.Enqueue("key Space");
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
		if (marked != null && frame % 10 == 0)
		{
			Vector3 aim = TutorialConsoleScreen.AimPoint(marked);
			ConsoleDevice.Enqueue("hud-cursor Drag " + TutorialConsoleScreen.DragTo(mission.currentState == State.attackingTheTarget ? Eased(aim) : aim));
		}
	}

	// Where the aim point was off the nose at the last drag (ship axes).
	static Vector3 s_lastOffset;

	/// <summary>
	/// Where to put the cursor to bring the nose onto a moving aim point: the ship swings past a heading it is
	/// turned to, so the player drags beyond the aim point while it is off the nose and eases back as it closes.
	/// </summary>
	static Vector3 Eased(Vector3 aimPoint)
	{
		Transform ship = PlayerInput.Instance.spaceShip.transform;
		Vector3 offset = ship.InverseTransformDirection((aimPoint - ship.position).normalized);
		Vector3 closing = offset - s_lastOffset;
		s_lastOffset = offset;
		offset.x = offset.x * 3f + closing.x * 3f;
		offset.y = offset.y * 3f + closing.y * 3f;
		return ship.position + ship.TransformDirection(offset);
	}

	[Test]
	public void TheTutorialRunsFromConsoleInputToTheStartScreen()
	{
		TutorialMission mission = StartTutorial();
		s_throttleState = State.welcome;
		s_extending = false;
		s_lastOffset = Vector3.zero;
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
