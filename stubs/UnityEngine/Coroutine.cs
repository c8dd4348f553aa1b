// Stand-in for the Unity engine: coroutines and the yield instructions the game uses (null for the next
// frame, WaitForSeconds in scaled time, WaitForEndOfFrame, a nested IEnumerator, another Coroutine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public partial class YieldInstruction { }

	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed partial class WaitForEndOfFrame : YieldInstruction { }

	public sealed partial class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;    // null for a test's enumerator
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done, m_endOfFrame;
		internal int m_frame;        // resumes in a later frame than this one
		float m_resumeTime;
		Coroutine m_waitFor;
		AsyncOperation m_waitOp;
		internal ExceptionDispatchInfo m_error;    // kept for a test's enumerator, logged otherwise

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Push(routine);
		}

		internal bool ready
		{
			get
			{
				if (m_endOfFrame || Time.frameCount <= m_frame)
					return false;
				if (m_waitFor != null)
					return m_waitFor.m_done;
				if (m_waitOp != null)
					return m_waitOp.isDone;
				return Time.time >= m_resumeTime;
			}
		}

		internal void Step()
		{
			while (!m_done)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					m_done = true;
					if (m_owner == null)
						m_error = ExceptionDispatchInfo.Capture(e);
					else
						Debug.LogException(e);
					return;
				}
				if (m_done)
					return;
				if (!more)
				{
					m_stack.Pop();
					m_done = m_stack.Count == 0;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					m_stack.Push((IEnumerator)y);
					continue;
				}
				m_frame = Time.frameCount;
				m_resumeTime = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).m_Seconds : 0f;
				m_endOfFrame = y is WaitForEndOfFrame;
				m_waitFor = y as Coroutine;
				m_waitOp = y as AsyncOperation;
				if (m_endOfFrame && EngineLoop.s_inFrame && !EngineLoop.s_atEndOfFrame)
					m_frame--;
				return;
			}
		}
	}
}
