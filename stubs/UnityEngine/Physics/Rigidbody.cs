// Engine stand-in: Rigidbody, a body that the physics step moves by its velocity, with gravity,
// added forces and angular drag, and ForceMode.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		Acceleration = 5
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// The fastest a body turns, in radians a second.
		/// </summary>
		private const float MaxAngularSpeed = 7f;

		[SerializeField]
		private float m_Mass = 1f;

		[SerializeField]
		private float m_AngularDrag = 0.05f;

		[SerializeField]
		private bool m_UseGravity = true;

		[SerializeField]
		private bool m_IsKinematic;

		private Vector3 velocityValue;

		private Vector3 angularVelocityValue;

		private bool sleeping;

		// What was added since the last step: continuous forces and accelerations act over the
		// step, impulses and velocity changes at once.
		private Vector3 forceSum;

		private Vector3 accelerationSum;

		private Vector3 velocityChangeSum;

		private Vector3 torqueSum;

		private Vector3 angularAccelerationSum;

		private Vector3 angularVelocityChangeSum;

		public Rigidbody()
		{
			PhysicsWorld.Register(this);
		}

		public Vector3 velocity
		{
			get { return velocityValue; }
			set
			{
				velocityValue = value;
				sleeping = false;
			}
		}

		public Vector3 angularVelocity
		{
			get { return angularVelocityValue; }
			set
			{
				angularVelocityValue = value;
				sleeping = false;
			}
		}

		public float mass
		{
			get { return m_Mass; }
			set { m_Mass = Mathf.Max(value, 1E-07f); }
		}

		/// <summary>
		/// A kinematic body is not moved by the physics step (only by its transform) and ignores
		/// forces.
		/// </summary>
		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set { m_IsKinematic = value; }
		}

		/// <summary>
		/// The centre of mass is the body's origin here.
		/// </summary>
		public Vector3 worldCenterOfMass
		{
			get { return transform.TransformPoint(Vector3.zero); }
		}

		/// <summary>
		/// The body's position; setting it moves the body there at once.
		/// </summary>
		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic)
			{
				return;
			}
			switch (mode)
			{
				case ForceMode.Force:
					forceSum += force;
					break;
				case ForceMode.Acceleration:
					accelerationSum += force;
					break;
				case ForceMode.Impulse:
					velocityChangeSum += force / m_Mass;
					break;
				default:
					velocityChangeSum += force;
					break;
			}
			if (force != Vector3.zero)
			{
				sleeping = false;
			}
		}

		/// <summary>
		/// The body is treated as having a unit radius of gyration: the torque's angular acceleration
		/// is torque / mass.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic)
			{
				return;
			}
			switch (mode)
			{
				case ForceMode.Force:
					torqueSum += torque;
					break;
				case ForceMode.Acceleration:
					angularAccelerationSum += torque;
					break;
				case ForceMode.Impulse:
					angularVelocityChangeSum += torque / m_Mass;
					break;
				default:
					angularVelocityChangeSum += torque;
					break;
			}
			if (torque != Vector3.zero)
			{
				sleeping = false;
			}
		}

		/// <summary>
		/// The force, plus the torque it makes about the center of mass when applied at position.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		/// <summary>
		/// Stops the body (its velocities and pending forces are cleared) until something wakes it:
		/// a new velocity or a force.
		/// </summary>
		public void Sleep()
		{
			sleeping = true;
			velocityValue = Vector3.zero;
			angularVelocityValue = Vector3.zero;
			ClearSums();
		}

		internal bool isActive
		{
			get { return !isDestroyed && gameObject != null && gameObject.activeInHierarchy; }
		}

		/// <summary>
		/// Whether the physics step moves the body (collisions push it).
		/// </summary>
		internal bool isMoving
		{
			get { return !m_IsKinematic && !sleeping; }
		}

		/// <summary>
		/// One physics step: the velocities change by gravity, the added forces and angular drag,
		/// then the body moves and turns by them.
		/// </summary>
		internal void Integrate(float dt)
		{
			if (m_IsKinematic || sleeping)
			{
				ClearSums();
				return;
			}

			Vector3 acceleration = forceSum / m_Mass + accelerationSum;
			if (m_UseGravity)
			{
				acceleration += Physics.gravity;
			}
			velocityValue += acceleration * dt + velocityChangeSum;

			angularVelocityValue += (torqueSum / m_Mass + angularAccelerationSum) * dt + angularVelocityChangeSum;
			angularVelocityValue *= 1f / (1f + m_AngularDrag * dt);
			if (angularVelocityValue.magnitude > MaxAngularSpeed)
			{
				angularVelocityValue = angularVelocityValue.normalized * MaxAngularSpeed;
			}
			ClearSums();

			transform.position += velocityValue * dt;
			float speed = angularVelocityValue.magnitude;
			if (speed > 0f)
			{
				Quaternion turn = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocityValue / speed);
				transform.rotation = turn * transform.rotation;
			}
		}

		/// <summary>
		/// Moves the body out of a contact and takes away its velocity into the surface.
		/// </summary>
		internal void Push(Vector3 offset, Vector3 velocityChange)
		{
			transform.position += offset;
			velocityValue += velocityChange;
		}

		private void ClearSums()
		{
			forceSum = Vector3.zero;
			accelerationSum = Vector3.zero;
			velocityChangeSum = Vector3.zero;
			torqueSum = Vector3.zero;
			angularAccelerationSum = Vector3.zero;
			angularVelocityChangeSum = Vector3.zero;
		}
	}
}
