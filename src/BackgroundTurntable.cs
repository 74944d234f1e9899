/*
 * Runs in edit mode too. Each frame it turns this object about y by an angle derived from the
 * target's x over Radius, and puts the child camera at the target's height plus Altitude, Radius
 * behind the target's z.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BackgroundTurntable : MonoBehaviour {
	public Transform Target;

	public float StartPosition = 0.0f;
	public float Multiplier= 0.0f;
	public float Radius = 0.0f;
	public float Altitude = 0.0f;

	private Camera cameraComponent;
	
	void Awake() {
		cameraComponent = GetComponentInChildren<Camera>();
	}
	
	// Update is called once per frame
	void Update () {
				
		// With Multiplier 1, a target x equal to Radius turns the object a further 57.3 degrees
		// (one radian) in the negative direction past StartPosition.
		Vector3 rotationVector = new Vector3 (0, -StartPosition - Target.position.x / Radius * Multiplier * Mathf.Rad2Deg, 0);

		Vector3 height = new Vector3 (0, Altitude + Target.position.y, Target.position.z - Radius);
		transform.rotation = Quaternion.Euler (rotationVector);
		cameraComponent.transform.localPosition = height;	

	}
}
