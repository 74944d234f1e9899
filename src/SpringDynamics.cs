using ExtensionMethods;
using UnityEngine;

/// <summary>
/// Makes this transform trail target like a damped spring, in both position and rotation. Each
/// offset is clamped to its limit.
/// </summary>
public class SpringDynamics : MonoBehaviour
{
	[SerializeField]
	private Transform target;

	[SerializeField]
	private float linearLimit;

	[SerializeField]
	private float linearSpring;

	[SerializeField]
	private float linearDamping;

	[SerializeField]
	private float angularLimit;

	[SerializeField]
	private float angularSpring;

	[SerializeField]
	private float angularDamping;

	[HideInInspector]
	public Vector3 LocalPosition;

	[HideInInspector]
	public Quaternion LocalRotation;

	private Vector3 lVelocity;

	private Vector3 aVelocity;

	private void FixedUpdate()
	{
		// Velocity is divided by deltaTime below, so a zero step is skipped.
		if (Time.deltaTime != 0f)
		{
			UpdateLPosition();
			UpdateAPosition();
		}
	}

	public void UpdateLPosition()
	{
		Vector3 vector = base.transform.position - target.position;
		Vector3 vector2 = vector + Time.deltaTime * lVelocity;
		// The offset shrinks by exp(-dt * spring) each step. dt 0.02 with linearSpring 10 gives a
		// factor of 0.82.
		float num = Mathf.Exp((0f - Time.deltaTime) * linearSpring);
		vector2 *= num;
		float num2 = vector2.magnitude;
		if (num2 > linearLimit)
		{
			vector2 *= linearLimit / num2;
			num2 = linearLimit;
		}
		base.transform.position = target.position + vector2;
		float num3 = Mathf.Exp((0f - Time.deltaTime) * linearDamping);
		// Velocity is the displacement this step actually made, scaled by exp(-dt * damping).
		// Clamping the offset therefore also cuts the velocity.
		lVelocity = (vector2 - vector) * num3 / Time.deltaTime;
		LocalPosition = target.transform.worldToLocalMatrix.MultiplyPoint3x4(base.transform.position);
	}

	public void UpdateAPosition()
	{
		// The rotation relative to target as a Vector3, so it can be decayed and clamped the same
		// way as the linear offset.
		Vector3 vector = (Quaternion.Inverse(target.rotation) * base.transform.rotation).AngularMomentum();
		Vector3 vector2 = vector + Time.deltaTime * aVelocity;
		float num = Mathf.Exp((0f - Time.deltaTime) * angularSpring);
		vector2 *= num;
		float num2 = vector2.magnitude;
		if (num2 > angularLimit)
		{
			vector2 *= angularLimit / num2;
			num2 = angularLimit;
		}
		base.transform.rotation = target.rotation * vector2.Quaternion();
		float num3 = Mathf.Exp((0f - Time.deltaTime) * angularDamping);
		aVelocity = (vector2 - vector) * num3 / Time.deltaTime;
		LocalRotation = Quaternion.Inverse(target.rotation) * base.transform.rotation;
	}
}
