using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the engine host's part. It registers the scenes and prefabs the game expects, loads the boot
/// scene and runs the frame loop until the game quits.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Startup.Register(args);
		SceneManager.LoadScene(Startup.firstScene);
		EngineLoop.Run();
	}
}
