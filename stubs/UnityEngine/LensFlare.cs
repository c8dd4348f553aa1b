// Stand-in for the Unity engine: LensFlare (holds its brightness; nothing is drawn).
namespace UnityEngine
{
	public partial class LensFlare : Behaviour
	{
		public float brightness { get; set; } = 1f;
	}
}
