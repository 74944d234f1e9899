/*
 * Spins the object around Axis at RPS full turns per second in Space.
 */
using UnityEngine;

public class SpitRoast_02 : UpdatableMonoBehaviour
{

    public Space Space;
    public float RPS = 1f;

    public Vector3 Axis = Vector3.up;

    override public void OnUpdate(float deltaTime)
    {
        transform.Rotate(Axis, deltaTime * RPS * 360f, Space);
    }

}
