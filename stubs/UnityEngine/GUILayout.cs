// Stand-in for the Unity engine: GUILayout and GUILayoutOption (immediate-mode GUI; nothing is drawn).
namespace UnityEngine
{
	public partial class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { }
	}

	public sealed partial class GUILayoutOption
	{
	}
}
