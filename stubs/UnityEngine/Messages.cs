// Stand-in for the Unity engine: how the engine finds and calls a script's messages (Awake, Update,
// OnDestroy, SendMessage targets...): by name, whatever the visibility, the most derived declaration
// (so `new` hiding forms win), cached per type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

		// A method of that name taking no parameter, or one that takes the value.
		internal static MethodInfo Find(Type type, string name, object value)
		{
			MethodInfo m = Find(type, name, 0);
			if (m != null)
				return m;
			m = Find(type, name, 1);
			if (m == null)
				return null;
			Type p = m.GetParameters()[0].ParameterType;
			return value == null ? (p.IsValueType ? null : m) : (p.IsInstanceOfType(value) ? m : null);
		}

		internal static MethodInfo Find(Type type, string name, int parameters)
		{
			(Type, string, int) key = (type, name, parameters);
			MethodInfo found;
			lock (s_cache)
			{
				if (s_cache.TryGetValue(key, out found))
					return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters)
					{
						found = m;
						break;
					}
			lock (s_cache)
				s_cache[key] = found;
			return found;
		}

		// Calls a message; an exception is logged and the engine goes on, as Unity does.
		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static object Send(object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, 0);
			return m == null ? null : Invoke(target, m, null);
		}
	}
}
