// Stand-in for the Unity engine: MeshRenderer.
namespace UnityEngine
{
	public partial class MeshRenderer : Renderer
	{
	}
}
