// Stand-in for the Unity engine: Rendering.ShadowCastingMode (Unity's values).
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
	}
}
