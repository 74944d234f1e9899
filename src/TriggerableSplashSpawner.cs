/*
 * On start, spawns a Splash copy here and, if it has a Rigidbody, sets its velocity to Force times
 * this transform's Tangent().
 */
using UnityEngine;

public class TriggerableSplashSpawner : Triggerable
{
    [SerializeField] public GameObject Splash;
    [SerializeField] public float Force;

    public override void OnStart()
    {
        base.OnStart();
        GameObject s = Instantiate(Splash, transform.position, Quaternion.identity);
        Rigidbody r = s.GetComponent<Rigidbody>();
        if (r)
            r.velocity = Force * base.transform.localToWorldMatrix.Tangent();
    }
}
