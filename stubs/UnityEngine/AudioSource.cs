// Stand-in for the Unity engine: AudioSource (nothing is heard; it plays in time, by the clock audio runs on).
namespace UnityEngine
{
	public partial class AudioSource : Behaviour
	{
		// Audio runs on real time, which timeScale does not slow.
		static float Now { get { return Time.unscaledTime; } }

		bool m_playing;
		float m_startTime;
		float m_oneShotEnd = float.NegativeInfinity;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		// The playback position in the clip, in seconds.
		public float time
		{
			get
			{
				if (!m_playing || clip == null || clip.length <= 0f)
				{
					return 0f;
				}
				float position = System.Math.Max(0f, (Now - m_startTime) * System.Math.Abs(pitch));
				return loop ? position % clip.length : System.Math.Min(position, clip.length);
			}
		}

		// True while the clip (or a one-shot) would still be sounding, including a delay before it starts.
		public bool isPlaying
		{
			get
			{
				if (Now < m_oneShotEnd)
				{
					return true;
				}
				if (!m_playing || clip == null || clip.length <= 0f || pitch == 0f)
				{
					return false;
				}
				return loop || (Now - m_startTime) * System.Math.Abs(pitch) < clip.length;
			}
		}

		bool CanPlay()
		{
			if (!enabled || !gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return false;
			}
			return true;
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			if (CanPlay())
			{
				m_playing = true;
				m_startTime = Now + delay;
			}
		}

		// Plays the clip over whatever plays now, without changing clip.
		public void PlayOneShot(AudioClip clip)
		{
			if (CanPlay() && clip != null && pitch != 0f)
			{
				m_oneShotEnd = System.Math.Max(m_oneShotEnd, Now + clip.length / System.Math.Abs(pitch));
			}
		}

		public void Stop()
		{
			m_playing = false;
			m_oneShotEnd = float.NegativeInfinity;
		}
	}
}
