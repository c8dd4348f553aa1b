// Stand-in for the Unity engine: LODGroup (holds its flag; every level is the blank art).
namespace UnityEngine
{
	public partial class LODGroup : Component
	{
		// LODGroup.enabled is the group's own flag, not Behaviour.enabled.
		public bool enabled { get; set; } = true;
	}
}
