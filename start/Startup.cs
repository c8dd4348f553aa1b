using System.Reflection;
using UnityEngine;

/// <summary>
/// What the lost scenes, prefabs and project settings held, built in code. Each area registers its scenes and
/// prefabs in a file of its own.
/// </summary>
public static partial class Startup
{
	public static string firstScene = "boot";
	public static ServerSettings serverSettings;
	public static string[] arguments = new string[0];

	private static bool registered;

	public static void Register(string[] args)
	{
		if (registered)
		{
			return;
		}
		registered = true;
		arguments = args;

		// The project's physics settings: space has no gravity.
		Physics.gravity = Vector3.zero;

		serverSettings = ScriptableObject.CreateInstance<ServerSettings>();
		SetField(serverSettings, "backendHost", "http://" + Argument(args, "-backend", "127.0.0.1:11300"));
		SetField(serverSettings, "battleHost", Argument(args, "-battlehost", "127.0.0.1"));
		SetField(serverSettings, "battlePort", int.Parse(Argument(args, "-battleport", "11310")));

		RegisterTestPrefabs();
		RegisterClient(args);
		RegisterHangar();
		RegisterBattle(args);
		RegisterTutorial();
	}

	static partial void RegisterClient(string[] args);
	static partial void RegisterHangar();
	static partial void RegisterBattle(string[] args);
	static partial void RegisterTutorial();
	// The init scene's builder calls it once ApplicationManager and GameNetworking are made, before their Awake.
	static partial void ConfigureHost(ApplicationManager applicationManager, GameNetworking gameNetworking);

	private static void RegisterTestPrefabs()
	{
		Resources.Register("test/test-object", GameObject.CreatePrefab("test-object"));
		Resources.Register("test/empty-object", GameObject.CreatePrefab("empty-object"));
		GameObject entity = GameObject.CreatePrefab("battlestatistic-top-entity");
		entity.AddComponent<UIBattleStatisticTopEntity>();
		Resources.Register("test/ui/battlestatistic-top-entity", entity);
	}

	public static string Argument(string[] args, string name, string fallback)
	{
		int index = System.Array.IndexOf(args, name);
		return index >= 0 && index + 1 < args.Length ? args[index + 1] : fallback;
	}

	/// <summary>Sets a serialized field as the scene or asset data would have.</summary>
	public static void SetField(object target, string field, object value)
	{
		System.Type type = target.GetType();
		FieldInfo info = null;
		while (info == null && type != null)
		{
			info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			type = type.BaseType;
		}
		info.SetValue(target, value);
	}
}
