// Stand-in for the Unity engine: Time. The frame loop (EngineLoop) advances it through the internal setters.
using System.Diagnostics;

namespace UnityEngine
{
	public partial class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();

		// Scaled game time: the time at the start of this frame and the length of the last one
		// (the fixed step while FixedUpdate runs).
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 0.02f;
		public static float fixedTime { get; internal set; }

		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; } = 0.02f;

		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }

		// Real seconds since the process started the engine, not tied to frames.
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
	}
}
