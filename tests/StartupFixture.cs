using NUnit.Framework;

/// <summary>Registers the start's scenes and prefabs once for every test, as the start does for the game.</summary>
[SetUpFixture]
public class StartupFixture
{
	[OneTimeSetUp]
	public void RegisterScenes()
	{
		Startup.Register(new string[0]);
	}
}
