// Stand-in for the Unity engine: TrailRenderer (nothing is drawn, so there is no trail to clear).
namespace UnityEngine
{
	public partial class TrailRenderer : Renderer
	{
		public void Clear()
		{
		}
	}
}
