// Stand-in for the Unity engine: SphereCollider.
namespace UnityEngine
{
	public partial class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public Vector3 center { get; set; }

		internal override bool GetWorldSphere(out Vector3 worldCenter, out float worldRadius)
		{
			worldCenter = transform.TransformPoint(center);
			worldRadius = radius * MaxScale();
			return true;
		}
	}
}
