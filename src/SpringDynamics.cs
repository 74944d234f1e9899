/*
 * Makes this transform trail a target like a damped spring, handling position and rotation
 * separately each FixedUpdate. Each step advances the offset from the target by the stored
 * velocity, shrinks it exponentially by the spring constant and clamps its length to a limit. It
 * then writes the transform back and derives the next velocity from the actual change, scaled by
 * an exponential damping factor.
 */
using ExtensionMethods;
using UnityEngine;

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
		// Guards the divisions by Time.deltaTime in both update methods.
		if (Time.deltaTime != 0f)
		{
			UpdateLPosition();
			UpdateAPosition();
		}
	}

	public void UpdateLPosition()
	{
		Vector3 offset = base.transform.position - target.position;
		Vector3 newOffset = offset + Time.deltaTime * lVelocity;
		// For example, spring 10 with deltaTime 0.02 gives e^-0.2 ≈ 0.82, so about 18% of the
		// offset is removed each step.
		float springFactor = Mathf.Exp(-Time.deltaTime * linearSpring);
		newOffset *= springFactor;
		float offsetLength = newOffset.magnitude;
		// For example, limit 0.5 and length 0.8 scale the offset by 0.625.
		if (offsetLength > linearLimit)
		{
			newOffset *= linearLimit / offsetLength;
			offsetLength = linearLimit;
		}
		base.transform.position = target.position + newOffset;
		float dampingFactor = Mathf.Exp(-Time.deltaTime * linearDamping);
		lVelocity = (newOffset - offset) * dampingFactor / Time.deltaTime;
		LocalPosition = target.transform.worldToLocalMatrix.MultiplyPoint3x4(base.transform.position);
	}

	public void UpdateAPosition()
	{
		// The relative rotation becomes a vector through the AngularMomentum extension. It is
		// treated like the linear offset and turned back with the Quaternion extension.
		Vector3 offset = (Quaternion.Inverse(target.rotation) * base.transform.rotation).AngularMomentum();
		Vector3 newOffset = offset + Time.deltaTime * aVelocity;
		float springFactor = Mathf.Exp(-Time.deltaTime * angularSpring);
		newOffset *= springFactor;
		float offsetLength = newOffset.magnitude;
		if (offsetLength > angularLimit)
		{
			newOffset *= angularLimit / offsetLength;
			offsetLength = angularLimit;
		}
		base.transform.rotation = target.rotation * newOffset.Quaternion();
		float dampingFactor = Mathf.Exp(-Time.deltaTime * angularDamping);
		aVelocity = (newOffset - offset) * dampingFactor / Time.deltaTime;
		LocalRotation = Quaternion.Inverse(target.rotation) * base.transform.rotation;
	}
}
