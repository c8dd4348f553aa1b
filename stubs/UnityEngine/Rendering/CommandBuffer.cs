// Stand-in for the Unity engine: Rendering.CommandBuffer (nothing is drawn here, so a draw is not recorded).
namespace UnityEngine.Rendering
{
	public partial class CommandBuffer
	{
		public void DrawRenderer(Renderer renderer, Material material)
		{
		}
	}
}
