/*
 * When any collider enters this trigger, it calls Trigger on each target, and each target applies
 * its own readiness rules.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Trigger : MonoBehaviour
{
    public List<Triggerable> Targets;

    void OnTriggerEnter(Collider other)
    {
        for (int i = 0; i < Targets.Count; i++)
        {
            Targets[i].Trigger();
        }
    }
}
