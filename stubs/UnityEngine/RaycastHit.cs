// Stand-in for the Unity engine: RaycastHit (the default value means no hit: every reference is null).
namespace UnityEngine
{
	public partial struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }

		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

		// The transform of the hit body: its Rigidbody's, else the collider's own.
		public Transform transform
		{
			get
			{
				Rigidbody body = rigidbody;
				return body != null ? body.transform : collider != null ? collider.transform : null;
			}
		}
	}
}
