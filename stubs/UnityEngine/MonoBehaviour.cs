// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts. The engine calls their
// messages (Awake, OnEnable, Start, Update, ...) by name, see EngineLoop and Messages.
using System;
using System.Collections;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken, m_onEnabled, m_started;

		// The first step runs at once; on an inactive object the coroutine does not start (Unity logs it).
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!m_gameObject.m_active)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			EngineLoop.s_coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_owner == this)
				routine.m_done = true;
		}

		// A coroutine that stops itself ends at its next yield.
		public void StopAllCoroutines()
		{
			foreach (Coroutine co in EngineLoop.s_coroutines)
				if (co.m_owner == this)
					co.m_done = true;
		}
	}
}
