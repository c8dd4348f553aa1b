// Stand-in for the Unity engine: Mesh (vertex, normal and triangle data; nothing is drawn).
namespace UnityEngine
{
	public partial class Mesh : Object
	{
		// Arrays are replaced, never changed in place, so a copy made by Instantiate shares nothing mutable.
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		int[][] m_subMeshes = { new int[0] };
		bool m_boundsValid;
		Vector3 m_center;
		float m_radius;

		// The filter whose own copy this is (MeshFilter.mesh copies a mesh it does not own).
		[System.NonSerialized] internal MeshFilter instanceOwner;

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set { m_vertices = (Vector3[])value.Clone(); m_boundsValid = false; }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_normals.Clone(); }
			set { m_normals = (Vector3[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return GetTriangles(0); }
			set { m_subMeshes = new int[][] { (int[])value.Clone() }; }
		}

		public int subMeshCount { get { return m_subMeshes.Length; } }

		public int[] GetTriangles(int submesh)
		{
			return (int[])m_subMeshes[submesh].Clone();
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			int[][] subMeshes = new int[System.Math.Max(m_subMeshes.Length, submesh + 1)][];
			for (int i = 0; i < subMeshes.Length; i++)
			{
				subMeshes[i] = i < m_subMeshes.Length ? m_subMeshes[i] : new int[0];
			}
			subMeshes[submesh] = (int[])triangles.Clone();
			m_subMeshes = subMeshes;
		}

		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.m_vertices = m_vertices;
			copy.m_normals = m_normals;
			copy.m_subMeshes = m_subMeshes;
			return copy;
		}

		// The sphere around the centre of the vertices' bounding box that holds every vertex (for MeshCollider).
		internal void GetBoundingSphere(out Vector3 center, out float radius)
		{
			if (!m_boundsValid)
			{
				Vector3 min = m_vertices.Length > 0 ? m_vertices[0] : Vector3.zero;
				Vector3 max = min;
				foreach (Vector3 v in m_vertices)
				{
					min = new Vector3(System.Math.Min(min.x, v.x), System.Math.Min(min.y, v.y), System.Math.Min(min.z, v.z));
					max = new Vector3(System.Math.Max(max.x, v.x), System.Math.Max(max.y, v.y), System.Math.Max(max.z, v.z));
				}
				m_center = (min + max) * 0.5f;
				m_radius = 0f;
				foreach (Vector3 v in m_vertices)
				{
					m_radius = System.Math.Max(m_radius, (v - m_center).magnitude);
				}
				m_boundsValid = true;
			}
			center = m_center;
			radius = m_radius;
		}
	}
}
