using System.IO;
using System.Reflection;

/// <summary>
/// The catalogue bundled with the game, used on the first run before the backend copy is cached.
/// </summary>
public static class LocalData
{
	public static readonly string game = ReadResource("Resources/data/game.json");

	static string ReadResource(string path)
	{
		using (Stream stream = typeof(LocalData).Assembly.GetManifestResourceStream(path))
		using (StreamReader reader = new StreamReader(stream))
		{
			return reader.ReadToEnd();
		}
	}
}
