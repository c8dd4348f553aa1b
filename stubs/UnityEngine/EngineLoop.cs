// Stand-in for the Unity engine: the player loop and the object lifecycle.
// A frame: console lines (keys, taps) -> onFrameStart -> Start of new behaviours -> fixed steps (FixedUpdate,
// then onFixedStep) -> Update -> coroutines -> LateUpdate -> WaitForEndOfFrame coroutines -> deferred
// destroys -> pending scene load -> onFrameEnd. Behaviours run in creation order.
// Run() steps frames in real time until Application.Quit; tests call RunFrame(), which then advances time
// by a fixed 1/60 s so that they are deterministic.
// Scene and prefab builds run as a "session": Awake/OnEnable wait until the build is over, then the
// serialized-field rule fills what the missing scene data would have given, then Awake/OnEnable run in
// creation order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static partial class EngineLoop
	{
		internal static event Action onFrameStart, onFixedStep, onFrameEnd;

		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		internal static bool s_inFrame, s_atEndOfFrame;
		static readonly Stopwatch s_clock = new Stopwatch();
		static double s_lastFrame;
		static List<Component> s_session;
		static bool s_prefabSession;

		public static void Run()
		{
			ConsoleDevice.StartReader();
			s_clock.Start();
			s_lastFrame = s_clock.Elapsed.TotalSeconds;
			while (!Application.quitRequested)
			{
				double start = s_clock.Elapsed.TotalSeconds;
				RunFrame();
				double wait = start + 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60) - s_clock.Elapsed.TotalSeconds;
				if (wait > 0)
					Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
		}

		internal static Thread s_mainThread;

		public static void RunFrame()
		{
			s_mainThread = Thread.CurrentThread;
			EndSession();
			float dt = 1f / 60f;
			if (s_clock.IsRunning)
			{
				double now = s_clock.Elapsed.TotalSeconds;
				dt = (float)Math.Min(now - s_lastFrame, 1.0 / 3.0);    // Unity's maximumDeltaTime
				s_lastFrame = now;
			}
			Time.unscaledDeltaTime = dt;
			Time.unscaledTime += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			s_inFrame = true;
			try
			{
				Input.BeginFrame();
				ConsoleDevice.Apply();
				onFrameStart?.Invoke();
				for (int i = 0; i < s_behaviours.Count; i++)
				{
					MonoBehaviour b = s_behaviours[i];
					if (!b.m_started && Live(b))
					{
						b.m_started = true;
						IEnumerator routine = Messages.Send(b, "Start") as IEnumerator;
						if (routine != null)
							b.StartCoroutine(routine);
					}
				}
				float step = Time.fixedDeltaTime;
				while (step > 0f && Time.fixedTime + step <= Time.time)
				{
					Time.fixedTime += step;
					Time.deltaTime = step;
					Call("FixedUpdate");
					onFixedStep?.Invoke();
				}
				Time.deltaTime = dt * Time.timeScale;
				Call("Update");
				for (int i = 0; i < s_coroutines.Count; i++)
					if (Alive(s_coroutines[i]) && s_coroutines[i].ready)
						s_coroutines[i].Step();
				Call("LateUpdate");
				s_atEndOfFrame = true;
				for (int i = 0; i < s_coroutines.Count; i++)
				{
					Coroutine co = s_coroutines[i];
					if (Alive(co) && co.m_endOfFrame && Time.frameCount > co.m_frame)
						co.Step();
				}
				RunDestroys();
				SceneManagement.SceneManager.EndOfFrame();
				RunDestroys();
				onFrameEnd?.Invoke();
			}
			finally
			{
				s_inFrame = s_atEndOfFrame = false;
			}
			GameObject.s_all.RemoveAll(go => go.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_coroutines.RemoveAll(co => co.m_done);
		}

		static bool Live(MonoBehaviour b)
		{
			return b.m_awoken && b.m_enabled && b.m_gameObject.m_active && !b.m_destroyed && !b.m_dying && !b.m_gameObject.m_dying;
		}

		static void Call(string message)
		{
			for (int i = 0; i < s_behaviours.Count; i++)
			{
				MonoBehaviour b = s_behaviours[i];
				MethodInfo m = b.m_started && Live(b) ? Messages.Find(b.GetType(), message, 0) : null;
				if (m != null)
					Messages.Invoke(b, m, null);
			}
		}

		// A coroutine ends with its behaviour's object (destroyed or inactive).
		static bool Alive(Coroutine co)
		{
			MonoBehaviour owner = co.m_owner;
			if (!co.m_done && (owner.m_destroyed || !owner.m_gameObject.m_active))
				co.m_done = true;
			return !co.m_done;
		}

		// Runs a test's enumerator: one whole frame per `yield return null` (the test resumes between frames,
		// so the Starts and destroys of that frame are done), more while a yield instruction waits.
		internal static void RunEnumerator(IEnumerator routine)
		{
			Coroutine co = new Coroutine(null, routine);
			co.Step();
			while (!co.m_done)
			{
				RunFrame();
				if (co.m_endOfFrame || co.ready)
					co.Step();
			}
			co.m_error?.Throw();
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			if (t > 0f)
				return;
			obj.m_dying = true;
			GameObject go = obj as GameObject;
			if ((object)go != null)
				foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
					child.gameObject.m_dying = true;
		}

		static void RunDestroys()
		{
			for (int i = 0; i < s_destroys.Count; i++)
				if (s_destroys[i].Value <= Time.time)
				{
					Object obj = s_destroys[i].Key;
					s_destroys.RemoveAt(i--);
					DestroyNow(obj);
				}
		}

		// OnDisable, then OnDestroy for what had awoken; a GameObject takes its children and components along.
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed)
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if ((object)go == null && (object)component == null)
			{
				obj.m_destroyed = true;
				return;
			}
			if (component is Transform)
				return;
			List<Component> all = new List<Component>();
			if ((object)go != null)
				foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
					all.AddRange(t.gameObject.m_components);
			else
				all.Add(component);
			foreach (Component c in all)
				if (c is MonoBehaviour)
					Disable((MonoBehaviour)c);
			foreach (Component c in all)
				if (c is MonoBehaviour && ((MonoBehaviour)c).m_awoken && !c.m_destroyed)
					Messages.Send(c, "OnDestroy");
			foreach (Component c in all)
			{
				c.m_destroyed = true;
				c.m_gameObject.m_destroyed |= (object)go != null;
			}
			if ((object)go != null)
				go.m_transform.Attach(null);
			else
				component.m_gameObject.m_components.Remove(component);
		}

		// Brings the object and its subtree to their active-in-hierarchy state: Awake/OnEnable for what
		// becomes active, OnDisable and the end of coroutines for what becomes inactive.
		internal static void Refresh(GameObject go)
		{
			Transform parent = go.m_transform.m_parent;
			bool active = go.m_activeSelf && (parent == null || parent.m_gameObject.m_active);
			if (go.m_destroyed || active == go.m_active)
				return;
			go.m_active = active;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null)
					continue;
				if (active)
					Activate(mb);
				else
				{
					Disable(mb);
					mb.StopAllCoroutines();
				}
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
				Refresh(child.m_gameObject);
		}

		internal static void ActivateTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour)
					Activate((MonoBehaviour)c);
			foreach (Transform child in go.m_transform.m_children.ToArray())
				ActivateTree(child.m_gameObject);
		}

		internal static void Activate(MonoBehaviour mb)
		{
			if (mb.m_deferred || mb.m_destroyed || !mb.m_gameObject.m_active)
				return;
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Messages.Send(mb, "Awake");
				if (mb.m_destroyed || !mb.m_gameObject.m_active)
					return;
			}
			if (mb.m_enabled && !mb.m_onEnabled)
			{
				mb.m_onEnabled = true;
				Messages.Send(mb, "OnEnable");
			}
		}

		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_onEnabled)
				return;
			mb.m_onEnabled = false;
			Messages.Send(mb, "OnDisable");
		}

		// A new component (AddComponent or a clone): serialized arrays and lists become empty, and it wakes
		// at once on an active object unless a build is running.
		internal static void Created(Component c, bool activate)
		{
			EmptyCollections(c);
			if (s_session != null)
			{
				c.m_deferred = true;
				s_session.Add(c);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
				return;
			s_behaviours.Add(mb);
			if (activate)
				Activate(mb);
		}

		internal static void BeginSession(bool prefab)
		{
			if (s_session != null)
				return;
			s_session = new List<Component>();
			s_prefabSession = prefab;
		}

		internal static void EndPrefabSession()
		{
			if (s_prefabSession)
				EndSession();
		}

		internal static void EndSession()
		{
			List<Component> built = s_session;
			if (built == null)
				return;
			for (int i = 0; i < built.Count; i++)    // placeholders join the list as they are made
				Fill(built[i]);
			s_session = null;
			s_prefabSession = false;
			foreach (Component c in built)
				c.m_deferred = false;
			foreach (Component c in built)
				if (c is MonoBehaviour)
					Activate((MonoBehaviour)c);
		}

		// Serialized fields of the game's classes: arrays and lists, and references to components/GameObjects.
		static readonly Dictionary<Type, FieldInfo[][]> s_fields = new Dictionary<Type, FieldInfo[][]>();

		static FieldInfo[][] Fields(Type type)
		{
			FieldInfo[][] found;
			if (s_fields.TryGetValue(type, out found))
				return found;
			List<FieldInfo> collections = new List<FieldInfo>(), references = new List<FieldInfo>();
			for (Type t = type; t != null && !Cloner.IsEngine(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (!Cloner.IsSerialized(f))
						continue;
					if (ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
						collections.Add(f);
					else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
						references.Add(f);
				}
			return s_fields[type] = new FieldInfo[][] { collections.ToArray(), references.ToArray() };
		}

		internal static void EmptyCollections(object obj)
		{
			foreach (FieldInfo f in Fields(obj.GetType())[0])
				if (f.GetValue(obj) == null)
					f.SetValue(obj, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
		}

		// An unset reference gets the existing object of that type (in the scene, or in the prefab for a
		// prefab's part), else a blank placeholder: a new child carrying that component. Transform and
		// GameObject fields always get a placeholder, since any object would match.
		static void Fill(Component c)
		{
			if (c.m_destroyed)
				return;
			foreach (FieldInfo f in Fields(c.GetType())[1])
			{
				Type type = f.FieldType;
				if (f.GetValue(c) != null || type.IsAbstract)
					continue;
				Object value = null;
				if (type != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(type))
				{
					GameObject root = c.transform.root.gameObject;
					IEnumerable<GameObject> domain = root.m_isPrefab ? TreeOf(root) : GameObject.s_all;
					foreach (GameObject go in domain)
						if (!go.m_destroyed && (root.m_isPrefab || !go.isPrefabPart) && (value = go.GetComponent(type)) != null)
							break;
				}
				if (value == null)
				{
					GameObject placeholder = new GameObject(f.Name);
					placeholder.m_transform.SetParent(c.transform, false);
					value = type == typeof(GameObject) ? placeholder : type == typeof(Transform) ? placeholder.transform : (Object)placeholder.AddComponent(type);
				}
				f.SetValue(c, value);
			}
		}

		static IEnumerable<GameObject> TreeOf(GameObject root)
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
				yield return t.gameObject;
		}
	}
}
