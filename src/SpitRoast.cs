using UnityEngine;

public class SpitRoast : UpdatableMonoBehaviour
{
    [SerializeField]
    private Character character;

    [SerializeField]
    private Rigidbody hips;

    [SerializeField]
    private Vector3 angularVelocity = Vector3.zero;

    // Use this for initialization
    void Start()
    {
        if (character != null)
        {
            character.OnHitHead();
        }
    }

    override public void OnUpdate(float deltaTime)
    {
        if (hips != null)
        {
            // Kept kinematic every frame so physics cannot move the hips while the transform is
            // rotated.
            hips.isKinematic = true;
        }

        // find the delta alpha (u), i.e. the rotation angle
        Vector3 u = angularVelocity * deltaTime;
        // alpha is the angle for this frame in radians, e.g. angularVelocity (0, π, 0) over 0.5 s
        // gives π/2 about Y.
        float alpha = u.magnitude;

        // A zero angle skips the update, which also avoids dividing by zero below.
        if (alpha != 0)
        {
            // normalise the axis vector
            u = u / alpha * Mathf.Sin(alpha / 2);

            // parameterise the quaternion
            Quaternion dq = new Quaternion(u.x,
                                                         u.y,
                                                         u.z,
                                                         Mathf.Cos(alpha / 2));

            // apply the quaternion
            transform.localRotation = dq * transform.localRotation;
        }
    }
}
