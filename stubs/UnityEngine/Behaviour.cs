// Stand-in for the Unity engine: Behaviour, a component that can be enabled and disabled.
namespace UnityEngine
{
	public partial class Behaviour : Component
	{
		internal bool m_enabled = true;

		// OnEnable/OnDisable follow for a MonoBehaviour whose object is active; coroutines keep running.
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null)
				{
					if (value)
						EngineLoop.Activate(mb);
					else
						EngineLoop.Disable(mb);
				}
			}
		}

		public bool isActiveAndEnabled { get { return m_enabled && m_gameObject.m_active; } }
	}
}
