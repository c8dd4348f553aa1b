// Stand-in for the Unity engine: UnityEvent, UnityEvent<T0> and the UnityAction delegates (listeners added
// from code; a scene's persistent listeners are added by the start the same way).
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract partial class UnityEventBase
	{
		protected readonly List<System.Delegate> m_Calls = new List<System.Delegate>();

		public void RemoveAllListeners() { m_Calls.Clear(); }

		// Listeners added or removed while the event runs take effect from the next Invoke.
		protected System.Delegate[] Snapshot() { return m_Calls.ToArray(); }
	}

	public partial class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }

		public void Invoke()
		{
			foreach (System.Delegate call in Snapshot())
				((UnityAction)call)();
		}
	}

	public abstract partial class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (System.Delegate call in Snapshot())
				((UnityAction<T0>)call)(arg0);
		}
	}
}
