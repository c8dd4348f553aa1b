// Stand-in for the Unity engine: Camera (a pinhole camera over the screen; nothing is drawn).
namespace UnityEngine
{
	public partial class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera camera in FindObjectsOfType<Camera>())
				{
					if (camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == "MainCamera")
					{
						return camera;
					}
				}
				return null;
			}
		}

		// Pixels per unit of tangent: the vertical field of view spans the screen height.
		float FocalLength()
		{
			return Screen.height * 0.5f / (float)System.Math.Tan(fieldOfView * System.Math.PI / 360.0);
		}

		// Screen pixels from the bottom left, with z the depth in front of the camera (negative behind it).
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformDirection(position - transform.position);
			float f = FocalLength();
			return new Vector3(Screen.width * 0.5f + local.x * f / local.z, Screen.height * 0.5f + local.y * f / local.z, local.z);
		}

		// A ray from the near plane through the given screen pixel.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float f = FocalLength();
			Vector3 direction = transform.TransformDirection(new Vector3((position.x - Screen.width * 0.5f) / f, (position.y - Screen.height * 0.5f) / f, 1f));
			return new Ray(transform.position + direction * nearClipPlane, direction);
		}
	}
}
