// Stand-in for the Unity engine: MeshCollider (collides as its mesh's bounding sphere).
namespace UnityEngine
{
	public partial class MeshCollider : Collider
	{
		Mesh m_sharedMesh;
		bool m_meshAssigned;

		// Until a mesh is assigned, the collider uses its MeshFilter's, as a MeshCollider added in Unity picks it up.
		public Mesh sharedMesh
		{
			get
			{
				if (!m_meshAssigned)
				{
					MeshFilter filter = GetComponent<MeshFilter>();
					return filter != null ? filter.sharedMesh : null;
				}
				return m_sharedMesh;
			}
			set
			{
				m_sharedMesh = value;
				m_meshAssigned = true;
			}
		}

		public bool convex { get; set; }

		internal override bool GetWorldSphere(out Vector3 worldCenter, out float worldRadius)
		{
			worldCenter = Vector3.zero;
			worldRadius = 0f;
			Mesh mesh = sharedMesh;
			if (mesh == null)
			{
				return false;
			}
			Vector3 center;
			mesh.GetBoundingSphere(out center, out worldRadius);
			worldCenter = transform.TransformPoint(center);
			worldRadius *= MaxScale();
			return true;
		}
	}
}
