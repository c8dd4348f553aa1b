// Stand-in for the Unity engine: what Instantiate copies. A GameObject is cloned with its whole hierarchy
// (child order kept); each component gets a copy of its serialized data, and references to objects inside
// the cloned hierarchy are remapped to the clone's. Game scripts copy their serialized fields only (public
// or [SerializeField], not [NonSerialized]), engine components their whole state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly object Skip = new object();

		internal static Object Clone(Object original, Transform parent, bool hasParent)
		{
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if ((object)go == null)
			{
				Object copy = (Object)CopyObject(original, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject root = CloneTree(go, map);
			root.name = go.name + "(Clone)";
			root.m_activeSelf = go.m_isPrefab || go.m_activeSelf;
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map);
			Transform t = root.m_transform;
			if (hasParent)
				t.Attach(parent);
			else
			{
				t.m_localPosition = go.m_transform.position;
				t.m_localRotation = go.m_transform.rotation;
			}
			List<Component> made = new List<Component>();
			Walk(root, made);
			foreach (Component c in made)
				EngineLoop.Created(c, false);
			EngineLoop.ActivateTree(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject go, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(go.name, (Transform)Activator.CreateInstance(go.m_transform.GetType(), true));
			copy.m_activeSelf = go.m_activeSelf;
			copy.layer = go.layer;
			copy.tag = go.tag;
			map[go] = copy;
			map[go.m_transform] = copy.m_transform;
			foreach (Component c in go.m_components)
			{
				if (c is Transform)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.m_gameObject = copy;
				copy.m_components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in go.m_transform.m_children)
				CloneTree(child.gameObject, map).m_transform.Attach(copy.m_transform);
			return copy;
		}

		static void Walk(GameObject go, List<Component> made)
		{
			go.m_active = go.m_activeSelf && (go.m_transform.m_parent == null || go.m_transform.m_parent.gameObject.m_active);
			made.AddRange(go.m_components);
			foreach (Transform child in go.m_transform.m_children)
				Walk(child.gameObject, made);
		}

		internal static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Sdk"; }

		// Whether Unity would serialize a field declared in a game class.
		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool engine = IsEngine(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || (!engine && !IsSerialized(f)))
						continue;
					object v = Copy(f.GetValue(from), engine, map);
					if (v != Skip)
						f.SetValue(to, v);
				}
			}
		}

		static object Copy(object v, bool engine, Dictionary<object, object> map)
		{
			// A struct is copied as one value, so a list, array or class object held inside it
			// stays shared with the original and its references into the cloned hierarchy are not
			// remapped, unlike Unity, which serializes struct fields one by one. A null field also
			// stays null here, whereas Unity's serializer gives a null [Serializable] class, array
			// or List field of a game script a new empty value in the clone.
			if (v == null || v is string || v.GetType().IsValueType || v is Type)
				return v;
			object done;
			if (map.TryGetValue(v, out done))
				return done;
			if (v is Object)
				return v;
			Delegate d = v as Delegate;
			if (d != null)
			{
				if (!engine)
					return Skip;
				Delegate result = null;
				foreach (Delegate one in d.GetInvocationList())
					result = Delegate.Combine(result, one.Target != null && map.TryGetValue(one.Target, out done) ? Delegate.CreateDelegate(one.GetType(), done, one.Method) : one);
				return result;
			}
			Array a = v as Array;
			if (a != null)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(Element(Copy(a.GetValue(i), engine, map)), i);
				return copy;
			}
			Type type = v.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v)
					copy.Add(Element(Copy(item, engine, map)));
				return copy;
			}
			if (engine && v is IDictionary)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in (IDictionary)v)
					copy[e.Key] = Element(Copy(e.Value, engine, map));
				return copy;
			}
			if (IsEngine(type) || (!type.Assembly.GetName().Name.StartsWith("System") && type.IsDefined(typeof(SerializableAttribute), false)))
				return CopyObject(v, map);
			return engine ? v : Skip;
		}

		static object Element(object v) { return v == Skip ? null : v; }

		// A new instance (through its parameterless constructor when it has one) with the fields copied.
		static object CopyObject(object v, Dictionary<object, object> map)
		{
			Type type = v.GetType();
			object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			map[v] = copy;
			Object o = copy as Object;
			if (o != null)
				o.m_id = Object.NextId();
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
