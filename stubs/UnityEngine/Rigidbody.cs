// Stand-in for the Unity engine: Rigidbody (integrated by Physics at each fixed step; it moves its transform).
namespace UnityEngine
{
	public partial class Rigidbody : Component
	{
		// Unity's default cap on angular speed, in radians per second.
		const float MaxAngularVelocity = 7f;

		// Pending changes, applied and cleared at the next step: accelerations, immediate velocity changes, torques
		// (Force mode) and angular impulses, all in world space, and a MoveRotation target.
		Vector3 m_acceleration, m_velocityChange, m_torque, m_angularImpulse;
		bool m_moveRotation;
		Quaternion m_targetRotation;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;

		public Quaternion rotation { get { return transform.rotation; } }

		public void AddRelativeForce(Vector3 force)
		{
			m_acceleration += transform.TransformDirection(force) / mass;
		}

		public void AddRelativeTorque(Vector3 torque)
		{
			m_torque += transform.TransformDirection(torque);
		}

		// A force away from the centre of mass (taken as the body's origin) also turns the body.
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			Vector3 torque = Vector3.Cross(position - transform.position, force);
			switch (mode)
			{
				case ForceMode.Force:
					m_acceleration += force / mass;
					m_torque += torque;
					break;
				case ForceMode.Acceleration:
					m_acceleration += force;
					m_torque += torque * mass;
					break;
				case ForceMode.Impulse:
					m_velocityChange += force / mass;
					m_angularImpulse += torque;
					break;
				case ForceMode.VelocityChange:
					m_velocityChange += force;
					m_angularImpulse += torque * mass;
					break;
			}
		}

		public void MoveRotation(Quaternion rot)
		{
			m_moveRotation = true;
			m_targetRotation = rot;
		}

		// The moment of inertia of a solid sphere the size of the body's colliders (radius 1 without one).
		float Inertia()
		{
			float radius = 0f;
			foreach (Collider collider in GetComponentsInChildren<Collider>())
			{
				Vector3 center;
				float r;
				if (collider.attachedRigidbody == this && collider.GetWorldSphere(out center, out r))
				{
					radius = System.Math.Max(radius, (center - transform.position).magnitude + r);
				}
			}
			if (radius <= 0f)
			{
				radius = 1f;
			}
			return 0.4f * mass * radius * radius;
		}

		// One step of semi-implicit Euler integration, then the pose is written to the transform.
		internal void Step(float dt)
		{
			Transform t = transform;
			if (m_moveRotation)
			{
				t.rotation = m_targetRotation;
			}
			if (!isKinematic)
			{
				Vector3 v = velocity + m_acceleration * dt + m_velocityChange;
				if (useGravity)
				{
					v += Physics.gravity * dt;
				}
				velocity = v * System.Math.Max(0f, 1f - drag * dt);

				Vector3 w = angularVelocity;
				if (m_torque != Vector3.zero || m_angularImpulse != Vector3.zero)
				{
					w += (m_torque * dt + m_angularImpulse) / Inertia();
				}
				w *= System.Math.Max(0f, 1f - angularDrag * dt);
				if (w.magnitude > MaxAngularVelocity)
				{
					w = w.normalized * MaxAngularVelocity;
				}
				angularVelocity = w;

				t.position += velocity * dt;
				float angle = w.magnitude * dt;
				if (angle > 0f)
				{
					Vector3 axis = w / w.magnitude;
					float s = (float)System.Math.Sin(angle * 0.5f);
					Quaternion turn = new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)System.Math.Cos(angle * 0.5f));
					t.rotation = turn * t.rotation;
				}
			}
			m_acceleration = m_velocityChange = m_torque = m_angularImpulse = Vector3.zero;
			m_moveRotation = false;
		}
	}
}
