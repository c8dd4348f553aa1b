// Stand-in for the Unity engine: GameObject (components, active state, tags, layers, lookups, prefabs).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		// Every live GameObject (scene objects and prefab templates) in creation order.
		internal static readonly List<GameObject> s_all = new List<GameObject>();

		[NonSerialized] internal readonly List<Component> m_components = new List<Component>();
		[NonSerialized] internal Transform m_transform;
		[NonSerialized] internal bool m_active = true;    // active in hierarchy
		[NonSerialized] internal bool m_dontDestroy;
		[NonSerialized] internal bool m_isPrefab;
		internal bool m_activeSelf = true;
		int m_layer;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, new Transform()) { }

		internal GameObject(string name, Transform transform)
		{
			this.name = name;
			m_transform = transform;
			transform.m_gameObject = this;
			m_components.Add(transform);
			s_all.Add(this);
		}

		// A template that is not part of any scene: inactive, never updated, survives scene loads.
		// Build it fully (children and components) before Resources.Register; Awake/OnEnable and the
		// serialized-field rule wait until then, as for a scene build.
		public static GameObject CreatePrefab(string name)
		{
			EngineLoop.BeginSession(true);
			GameObject go = new GameObject(name);
			go.m_isPrefab = true;
			go.m_activeSelf = false;
			go.m_active = false;
			return go;
		}

		internal bool isPrefabPart { get { return transform.root.gameObject.m_isPrefab; } }

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy { get { return m_active; } }
		public int layer { get { return m_layer; } set { m_layer = value; } }
		public string tag { get { return m_tag; } set { m_tag = value; } }

		public bool CompareTag(string tag) { return m_tag == tag; }

		public void SetActive(bool value)
		{
			m_activeSelf = value;
			EngineLoop.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			if (type == typeof(RectTransform))
				return m_transform as RectTransform ?? RectTransform.Replace(m_transform);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			EngineLoop.Created(c, true);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_components)
				if (c is T)
					found.Add((T)(object)c);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		// Self first, then the children depth first; inactive objects are skipped unless asked for.
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.m_active)
				return;
			foreach (Component c in go.m_components)
				if (c is T)
					found.Add((T)(object)c);
			foreach (Transform child in go.m_transform.m_children)
				Collect(child.gameObject, includeInactive, found);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		// Calls the method of that name on every MonoBehaviour of this object (any visibility, no or one
		// parameter); messages are not sent to inactive objects.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!m_active)
				return;
			bool received = false;
			foreach (Component c in m_components.ToArray())
			{
				MethodInfo m = c is MonoBehaviour && !c.m_destroyed ? Messages.Find(c.GetType(), methodName, value) : null;
				if (m == null)
					continue;
				received = true;
				Messages.Invoke(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// The first active object of the scene with that name.
		public static GameObject Find(string name)
		{
			foreach (GameObject go in s_all)
				if (!go.m_destroyed && go.m_active && go.name == name)
					return go;
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in s_all)
				if (!go.m_destroyed && go.m_active && go.m_tag == tag)
					found.Add(go);
			return found.ToArray();
		}
	}
}
