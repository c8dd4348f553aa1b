// Stand-in for the Unity engine: PlayerPrefs, kept as JSON in a file under the user's home
// (~/.local/share/game/playerprefs.json unless storagePath says otherwise). Every change is saved at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public partial class PlayerPrefs
	{
		// Each key lives in the table of its type, so GetInt of a float key gives the default, as in Unity.
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
		{
			WriteIndented = true,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
		};

		static string s_Path;
		static Store s_Store;

		// The file; a test may point it elsewhere. Setting it drops what was loaded, so the next call reads the new file.
		public static string storagePath
		{
			get
			{
				return s_Path ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "game", "playerprefs.json");
			}
			set
			{
				s_Path = value;
				s_Store = null;
			}
		}

		static Store store
		{
			get
			{
				if (s_Store == null)
				{
					string path = storagePath;
					s_Store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_Options) : new Store();
				}
				return s_Store;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return store.ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { float v; return store.floats.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return store.strings.TryGetValue(key, out v) ? v : defaultValue; }

		public static void SetInt(string key, int value) { Remove(key); store.ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Remove(key); store.floats[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); store.strings[key] = value ?? ""; Save(); }

		public static bool HasKey(string key)
		{
			return store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key);
		}

		public static void DeleteKey(string key) { Remove(key); Save(); }

		public static void DeleteAll()
		{
			s_Store = new Store();
			Save();
		}

		public static void Save()
		{
			string path = storagePath;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			// Written beside and moved over, so a crash never leaves half a file.
			File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(store, s_Options));
			File.Move(path + ".tmp", path, true);
		}

		static void Remove(string key)
		{
			store.ints.Remove(key);
			store.floats.Remove(key);
			store.strings.Remove(key);
		}
	}
}
