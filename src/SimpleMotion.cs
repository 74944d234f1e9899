/*
 * Moves and spins its transform each tick by constant linear and angular velocities, using the
 * delta time passed to OnUpdate. Awake copies the serialized values through the property setters
 * so the cached zero flag and degree magnitude are ready before any update. Reset zeroes both
 * velocities and snaps the local pose.
 */
using UnityEngine;

public class SimpleMotion : UpdatableMonoBehaviour
{
	[SerializeField]
	private Vector3 Velocity = Vector3.zero;
	private Vector3 _cachedVelocity;
	private bool _cachedIsVelocityZero;

	public Vector3 velocity
	{
		get
		{
			return _cachedVelocity;
		}
		set
		{
			_cachedVelocity = value;
			_cachedIsVelocityZero = (_cachedVelocity == Vector3.zero);
		}
	}

	[SerializeField]
	private Vector3 angularVelocity;

	private float angularVelocityMagnitudeDeg;

	public Vector3 AngularVelocity
	{
		get
		{
			return angularVelocity;
		}
		set
		{
			angularVelocity = value;
			// Rotate takes degrees, so the radian magnitude is converted: a magnitude of pi gives
			// 180 degrees per second.
			angularVelocityMagnitudeDeg = angularVelocity.magnitude * Mathf.Rad2Deg;
		}
	}

	private Transform _transform;

	private void Awake()
	{
		velocity = Velocity;
		_transform = transform;
		AngularVelocity = angularVelocity;
	}

	public override void OnUpdate(float deltaTime)
	{
		if (_transform == null)
		{
			return;
		}
		// The cached flag skips the position write entirely when the velocity is zero.
		if (!_cachedIsVelocityZero)
		{
			_transform.localPosition += _cachedVelocity * deltaTime;
		}
		if (angularVelocityMagnitudeDeg != 0f)
		{
			_transform.Rotate(AngularVelocity, angularVelocityMagnitudeDeg * deltaTime, Space.Self);
		}
	}

	public void Reset(Vector3 pos, Quaternion rot)
	{
		if (_transform == null)
		{
			return;
		}
		velocity = Vector3.zero;
		AngularVelocity = Vector3.zero;
		_transform.localPosition = pos;
		_transform.localRotation = rot;
	}
}
