// Stand-in for the Unity engine: ScriptableObject, a data asset (the start makes them with CreateInstance
// and registers them with Resources).
using System;

namespace UnityEngine
{
	public partial class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		// Serialized arrays and lists start empty; Awake and OnEnable run as Unity runs them on creation.
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineLoop.EmptyCollections(so);
			Messages.Send(so, "Awake");
			Messages.Send(so, "OnEnable");
			return so;
		}
	}
}
