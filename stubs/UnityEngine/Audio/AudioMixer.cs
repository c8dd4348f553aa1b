// Stand-in for the Unity engine: Audio.AudioMixer (keeps its exposed parameters; nothing is mixed).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public partial class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();

		// The mixer asset's exposed parameters are lost with it, so any name is taken as exposed.
		public bool SetFloat(string name, float value)
		{
			m_parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return m_parameters.TryGetValue(name, out value);
		}
	}
}
