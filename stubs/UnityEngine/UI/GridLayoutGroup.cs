// Stand-in for the Unity engine: GridLayoutGroup (holds its layout values; children are not arranged).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class GridLayoutGroup : UIBehaviour
	{
		[SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
		[SerializeField] int m_ConstraintCount = 2;

		public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
		public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
	}
}
