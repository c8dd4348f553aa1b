using System.IO;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Starts the server stand-ins and registers the start's scenes and prefabs once for every test, pointed at those
/// stand-ins, with the player's preferences in a file of the tests' own.
/// </summary>
[SetUpFixture]
public class StartupFixture
{
	[OneTimeSetUp]
	public void RegisterScenes()
	{
		PlayerPrefs.storagePath = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid() + ".json");
		StandIns.Start();
		Startup.Register(new[] { "-backend", "127.0.0.1:" + StandIns.backendPort, "-battleport", StandIns.matchmakingPort.ToString(), "-blockport", StandIns.blockPort.ToString() });
	}

	[OneTimeTearDown]
	public void StopStandIns()
	{
		StandIns.Stop();
		File.Delete(PlayerPrefs.storagePath);
	}
}
