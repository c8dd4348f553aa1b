// Stand-in for the Unity engine: Object, the base of everything the engine owns. A destroyed object
// compares equal to null and converts to false while the C# reference stays usable, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		static int s_nextId;

		// Fields marked [NonSerialized] are the engine's bookkeeping and are not copied by Instantiate.
		[NonSerialized] internal int m_id = NextId();
		[NonSerialized] internal bool m_destroyed, m_dying;    // m_dying: Destroy called, due at the end of the frame
		string m_name = "";

		public string name
		{
			get { Component c = this as Component; return c != null ? c.gameObject.m_name : m_name; }
			set { Component c = this as Component; if (c != null) c.gameObject.m_name = value; else m_name = value; }
		}

		internal static int NextId() { return System.Threading.Interlocked.Increment(ref s_nextId); }

		public int GetInstanceID() { return m_id; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			return (other == null || (object)o != null) && this == o;
		}

		public override int GetHashCode() { return m_id; }

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		// Deferred to the end of the frame (of the next frame when no frame is running).
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if ((object)obj != null)
				EngineLoop.ScheduleDestroy(obj, t);
		}

		// Marks the root of the object's hierarchy as surviving scene loads.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.m_dontDestroy = true;
		}

		// Only objects active in the hierarchy of the scene, in creation order.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in GameObject.s_all)
			{
				if (go.m_destroyed || !go.m_active)
					continue;
				if (go is T)
					found.Add(go as T);
				else
					foreach (Component c in go.m_components)
						if (c is T)
							found.Add(c as T);
			}
			return found.ToArray();
		}

		// A GameObject or component gives a clone of the whole hierarchy at the scene root, a template
		// prefab an active clone; other objects (meshes, materials) a copy.
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, true); }
	}
}
