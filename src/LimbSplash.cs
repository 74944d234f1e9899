/*
 * Emits splash particles at contact points while a limb stays in contact with the track layer,
 * more often the faster the hips move.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class LimbSplash : MonoBehaviour {
    [SerializeField]
	private ParticleSystem limbSplashEffect = null;
    [SerializeField]
	private Rigidbody hips = null;

	private ParticleSystem.EmitParams splashParams = new ParticleSystem.EmitParams();

	private void Awake() {
		if(hips == null) {
			hips = GetComponent<Rigidbody>();
		}
	}

    void OnCollisionStay(Collision collisionInfo) {
		for (int i = 0; i < collisionInfo.contacts.Length; ++i) {
			// The chance per contact is 0.2·(1 − e^−speed): about 0.13 at speed 1 and near 0.2
			// when fast. The first failed roll stops the loop for this frame.
			if (collisionInfo.gameObject.layer != UphillRushHash.LAYER_TRACK || Random.value > 0.2f * (1.0f - Mathf.Exp(-hips.velocity.magnitude))) break;

			ContactPoint contact = collisionInfo.contacts[i];

			splashParams.position = contact.point;
			splashParams.velocity = contact.normal * 2.0f;

			limbSplashEffect.Emit(splashParams, 1);
		}
    }
}
