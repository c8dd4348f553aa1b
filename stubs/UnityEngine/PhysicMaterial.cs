// Stand-in for the Unity engine: PhysicMaterial (a collider's surface, known here by its name).
namespace UnityEngine
{
	public partial class PhysicMaterial : Object
	{
		// The collider whose own copy this is (Collider.material copies a material it does not own).
		[System.NonSerialized] internal Collider instanceOwner;

		public PhysicMaterial()
		{
		}

		public PhysicMaterial(string name)
		{
			this.name = name;
		}
	}
}
