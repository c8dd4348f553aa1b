// Stand-in for the Unity engine: Input and KeyCode. Keys come from the console device: a line
// `key <KeyCode>` holds that key down for one frame (GetKey and GetKeyDown both see it in that frame).
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Input
	{
		static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }

		internal static void Press(KeyCode key) { s_down.Add(key); }
		internal static void BeginFrame() { s_down.Clear(); }
	}

	// Unity's values for the keys the game reads.
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		E = 101,
		S = 115,
		W = 119,
		LeftShift = 304
	}
}
