// Stand-in for the Unity engine: Physics (raycasts against colliders' bounding spheres, the fixed-step simulation of
// Rigidbodies and trigger contacts).
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Physics
	{
		// Every layer but Ignore Raycast.
		public const int DefaultRaycastLayers = ~(1 << 2);

		// Unity's default; the project's physics settings were lost with it, so the start sets what the game needs.
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		// Pairs of colliders (by instance id) that touched at the last step, so OnTriggerEnter is sent once per contact.
		static HashSet<long> s_contacts = new HashSet<long>();

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineLoop.onFixedStep += () => Simulate(Time.fixedDeltaTime);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		// The nearest enabled collider on a layer in layerMask that the ray enters within maxDistance. A collider
		// around the origin is not hit, as in Unity.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float length = direction.magnitude;
			if (length <= 0f)
			{
				return false;
			}
			Vector3 d = direction / length;
			float nearest = maxDistance;
			bool found = false;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				Vector3 center;
				float radius;
				if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0 || !collider.GetWorldSphere(out center, out radius))
				{
					continue;
				}
				Vector3 oc = origin - center;
				float b = Vector3.Dot(oc, d);
				float c = Vector3.Dot(oc, oc) - radius * radius;
				float discriminant = b * b - c;
				if (c <= 0f || discriminant < 0f)
				{
					continue;
				}
				float t = -b - (float)System.Math.Sqrt(discriminant);
				if (t < 0f || t > nearest)
				{
					continue;
				}
				nearest = t;
				found = true;
				hitInfo.point = origin + d * t;
				hitInfo.normal = (hitInfo.point - center) / radius;
				hitInfo.distance = t;
				hitInfo.collider = collider;
			}
			return found;
		}

		// One fixed step: Rigidbodies move, then colliders that have come to touch a trigger get OnTriggerEnter.
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
			{
				body.Step(dt);
			}

			List<Collider> colliders = new List<Collider>();
			List<Vector3> centers = new List<Vector3>();
			List<float> radii = new List<float>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				Vector3 center;
				float radius;
				if (collider.enabled && collider.GetWorldSphere(out center, out radius))
				{
					colliders.Add(collider);
					centers.Add(center);
					radii.Add(radius);
					bodies.Add(collider.attachedRigidbody);
				}
			}

			HashSet<long> contacts = new HashSet<long>();
			List<Collider[]> entered = new List<Collider[]>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					// A trigger contact needs a trigger, and a Rigidbody on one side; a body does not touch itself.
					if (!(colliders[i].isTrigger || colliders[j].isTrigger) || (bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j])
					{
						continue;
					}
					float reach = radii[i] + radii[j];
					if ((centers[i] - centers[j]).sqrMagnitude > reach * reach)
					{
						continue;
					}
					int a = colliders[i].GetInstanceID(), b = colliders[j].GetInstanceID();
					long key = a < b ? ((long)a << 32) ^ (uint)b : ((long)b << 32) ^ (uint)a;
					contacts.Add(key);
					if (!s_contacts.Contains(key))
					{
						entered.Add(new[] { colliders[i], colliders[j] });
					}
				}
			}
			s_contacts = contacts;

			foreach (Collider[] pair in entered)
			{
				SendTriggerEnter(pair[0], pair[1]);
				SendTriggerEnter(pair[1], pair[0]);
			}
		}

		// Unity tells the collider's object and, when it is another object, its Rigidbody's object.
		static void SendTriggerEnter(Collider collider, Collider other)
		{
			if (collider == null || other == null)
			{
				return;
			}
			GameObject target = collider.gameObject;
			target.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = collider.attachedRigidbody;
			if (body != null && body.gameObject != target)
			{
				body.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
