/*
 * Each physics step, pushes every collider with an attached rigidbody that stays inside the
 * trigger upward, with force Strength.
 */
using UnityEngine;

public class DivingBoard : MonoBehaviour
{
    public float Strength;

    private void OnTriggerStay(Collider collider)
    {
        if (collider.attachedRigidbody != null)
        {
            collider.attachedRigidbody.AddForce(Vector3.up * Strength, ForceMode.Force);
        }
    }
}
