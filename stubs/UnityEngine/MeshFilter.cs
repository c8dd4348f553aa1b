// Stand-in for the Unity engine: MeshFilter.
namespace UnityEngine
{
	public partial class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		// The first read gives this filter its own copy, named "<name> Instance"; a mesh assigned here counts as its own.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && sharedMesh.instanceOwner != this)
				{
					Mesh copy = sharedMesh.Copy();
					copy.name = sharedMesh.name + " Instance";
					copy.instanceOwner = this;
					sharedMesh = copy;
				}
				return sharedMesh;
			}
			set
			{
				sharedMesh = value;
				if (value != null)
				{
					value.instanceOwner = this;
				}
			}
		}
	}
}
