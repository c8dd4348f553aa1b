// Stand-in for the Unity engine: Resources. A path gives the object the start registered for it (a prefab
// or an asset), else a TextAsset made from an embedded resource named "Resources/<path>.<extension>" of any
// loaded assembly (the game embeds src/Resources so); a missing path gives null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Resources
	{
		static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

		// Registering a prefab ends its build (see GameObject.CreatePrefab).
		public static void Register(string path, Object asset)
		{
			s_assets[path] = asset;
			EngineLoop.EndPrefabSession();
		}

		public static Object Load(string path)
		{
			Object asset;
			if (s_assets.TryGetValue(path, out asset))
				return asset;
			string prefix = "Resources/" + path + ".";
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.IsDynamic)
					continue;
				foreach (string resource in a.GetManifestResourceNames())
					if (resource.StartsWith(prefix, StringComparison.Ordinal) && resource.IndexOf('/', prefix.Length) < 0)
					{
						using (Stream stream = a.GetManifestResourceStream(resource))
						using (MemoryStream bytes = new MemoryStream())
						{
							stream.CopyTo(bytes);
							asset = new TextAsset(bytes.ToArray());
						}
						asset.name = Path.GetFileName(path);
						return s_assets[path] = asset;
					}
			}
			return null;
		}

		// A prefab loaded as one of its components gives the component of its root.
		public static T Load<T>(string path) where T : Object
		{
			Object asset = Load(path);
			GameObject go = asset as GameObject;
			if (go != null && !(asset is T))
				return go.GetComponent<T>();
			return asset as T;
		}

		// Everything of that type under the folder (and its subfolders), in path order.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string folder = path.Trim('/');
			folder = folder.Length == 0 ? "" : folder + "/";
			SortedSet<string> paths = new SortedSet<string>(StringComparer.Ordinal);
			foreach (string key in s_assets.Keys)
				if (key.StartsWith(folder, StringComparison.Ordinal))
					paths.Add(key);
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					if (!a.IsDynamic)
						foreach (string resource in a.GetManifestResourceNames())
							if (resource.StartsWith("Resources/" + folder, StringComparison.Ordinal) && resource.LastIndexOf('.') > resource.LastIndexOf('/'))
								paths.Add(resource.Substring(10, resource.LastIndexOf('.') - 10));
			List<T> found = new List<T>();
			foreach (string key in paths)
			{
				T asset = Load<T>(key);
				if (asset != null)
					found.Add(asset);
			}
			return found.ToArray();
		}
	}
}
