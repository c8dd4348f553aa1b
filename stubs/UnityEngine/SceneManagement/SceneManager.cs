// Stand-in for the Unity engine: SceneManager and Scene. What a scene contains comes from a registry that
// the start fills (scene name -> code that builds its objects); an unknown name loads an empty scene.
// A load issued during a frame is done at the end of that frame; one issued outside a running frame (the
// start before Run, a test's SetUp/TearDown) is done at once. A load destroys every object not marked
// DontDestroyOnLoad (prefab templates stay), builds the new scene, wakes it, then sends OnLevelWasLoaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public partial struct Scene
	{
		readonly string m_name;

		internal Scene(string name) { m_name = name; }

		public string name { get { return m_name ?? ""; } }
	}

	public static partial class SceneManager
	{
		static readonly Dictionary<string, Action> s_builds = new Dictionary<string, Action>();
		static readonly List<string> s_order = new List<string>();
		static readonly List<AsyncOperation> s_operations = new List<AsyncOperation>();
		static Scene s_active;
		static string s_pending;
		static bool s_loading, s_loadedOnce;

		public static void RegisterScene(string name, Action build)
		{
			s_builds[name] = build;
			if (!s_order.Contains(name))
				s_order.Add(name);
		}

		public static Scene GetActiveScene() { return s_active; }

		public static void LoadScene(string sceneName)
		{
			if (EngineLoop.s_inFrame || s_loading)
				s_pending = sceneName;
			else
				Load(sceneName);
		}

		// progress rises to exactly 0.9 over two frames and holds there until allowSceneActivation is set;
		// the load is then done at the end of a frame.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation(sceneName);
			s_operations.Add(op);
			return op;
		}

		internal static void EndOfFrame()
		{
			foreach (AsyncOperation op in s_operations.ToArray())
			{
				if (op.progress < 0.9f)
					op.progress = op.progress < 0.45f ? 0.45f : 0.9f;
				else if (op.allowSceneActivation)
				{
					s_operations.Remove(op);
					Load(op.m_sceneName);
					op.progress = 1f;
					op.isDone = true;
				}
			}
			if (s_pending != null)
			{
				string name = s_pending;
				s_pending = null;
				Load(name);
			}
		}

		static void Load(string name)
		{
			int index = s_order.IndexOf(name);
			s_loading = true;
			try
			{
				EngineLoop.EndSession();
				foreach (GameObject go in GameObject.s_all.ToArray())
					if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_dontDestroy && !go.m_isPrefab)
						EngineLoop.DestroyNow(go);
				s_active = new Scene(name);
				Action build;
				s_builds.TryGetValue(name, out build);
				EngineLoop.BeginSession(false);
				try
				{
					if (build != null)
						build();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				EngineLoop.EndSession();
			}
			finally
			{
				s_loading = false;
			}
			// Unity sends it for the loads after the first scene.
			if (s_loadedOnce)
				foreach (GameObject go in GameObject.s_all.ToArray())
					if (!go.m_destroyed && go.m_active)
						go.SendMessage("OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
			s_loadedOnce = true;
			if (s_pending != null && !EngineLoop.s_inFrame)
			{
				name = s_pending;
				s_pending = null;
				Load(name);
			}
		}
	}
}
