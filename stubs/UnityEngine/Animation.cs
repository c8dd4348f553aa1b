// Stand-in for the Unity engine: Animation, the legacy animation component (holds what it plays; nothing moves).
namespace UnityEngine
{
	public partial class Animation : Behaviour
	{
		// The clip playing: "" for the default clip, null when stopped.
		internal string playing;

		public void Play()
		{
			playing = "";
		}

		public void Play(string animation)
		{
			playing = animation;
		}

		public void Stop()
		{
			playing = null;
		}
	}
}
