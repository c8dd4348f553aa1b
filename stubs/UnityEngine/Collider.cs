// Stand-in for the Unity engine: Collider (a bounding sphere for raycasts and triggers; see Physics).
namespace UnityEngine
{
	public partial class Collider : Component
	{
		// Collider.enabled is the collider's own flag, not Behaviour.enabled.
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }

		// The first read gives this collider its own copy of the shared material, named "<name> (Instance)".
		public PhysicMaterial material
		{
			get
			{
				if (sharedMaterial == null || sharedMaterial.instanceOwner != this)
				{
					PhysicMaterial copy = new PhysicMaterial((sharedMaterial != null ? sharedMaterial.name : "Default") + " (Instance)");
					copy.instanceOwner = this;
					sharedMaterial = copy;
				}
				return sharedMaterial;
			}
		}

		// The Rigidbody on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		// The collider's shape in world space, as a sphere; false when it has none.
		internal virtual bool GetWorldSphere(out Vector3 center, out float radius)
		{
			center = Vector3.zero;
			radius = 0f;
			return false;
		}

		internal float MaxScale()
		{
			Vector3 scale = transform.lossyScale;
			return System.Math.Max(System.Math.Abs(scale.x), System.Math.Max(System.Math.Abs(scale.y), System.Math.Abs(scale.z)));
		}
	}
}
