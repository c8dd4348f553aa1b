// Stand-in for the Unity engine: LineRenderer (keeps its points; nothing is drawn).
namespace UnityEngine
{
	public partial class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			m_positions[index] = position;
		}
	}
}
