// Stand-in for the Unity engine: AudioClip (a clip's length; there are no samples to play).
namespace UnityEngine
{
	public partial class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.length = (float)lengthSamples / frequency;
			return clip;
		}
	}
}
