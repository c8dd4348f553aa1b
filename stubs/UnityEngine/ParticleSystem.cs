// Stand-in for the Unity engine: ParticleSystem (holds its playing state and emission flag; nothing is emitted).
namespace UnityEngine
{
	public partial class ParticleSystem : Component
	{
		bool m_emissionEnabled = true;

		public bool isPlaying { get; private set; }

		// A struct whose setter writes through to its particle system, as Unity's modules do.
		public struct EmissionModule
		{
			readonly ParticleSystem m_system;

			internal EmissionModule(ParticleSystem system)
			{
				m_system = system;
			}

			public bool enabled
			{
				get { return m_system.m_emissionEnabled; }
				set { m_system.m_emissionEnabled = value; }
			}
		}

		public EmissionModule emission { get { return new EmissionModule(this); } }

		// Like Unity's, Play and Stop include the child systems.
		public void Play()
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
			{
				system.isPlaying = true;
			}
		}

		public void Stop()
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
			{
				system.isPlaying = false;
			}
		}
	}
}
