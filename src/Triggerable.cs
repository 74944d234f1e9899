/*
 * Base for effects that run for a set time. Trigger calls OnStart, waits Duration, calls OnStop,
 * then waits Cooldown before it marks itself ready again. AlwaysOn starts the effect at Start and
 * leaves it not ready. AlwaysReady skips the readiness check. A positive Interval fires Trigger
 * repeatedly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Triggerable : MonoBehaviour
{
    [Header("Triggerable")]
    public bool AlwaysOn;
    public bool AlwaysReady;
    public float Duration;
    public float Cooldown;
    public float Interval;

    public bool IsReady { get; private set; }
    public bool IsTriggered { get; private set; }

    public virtual void OnStart() { }
    public virtual void OnStop() { }
    public virtual void OnReset() { }

    public virtual void Start()
    {
        if (AlwaysOn)
        {
            IsTriggered = true;
            IsReady = false;
            OnStart();
        }
        else
        {
            IsReady = true;
            if (Interval > 0F)
                StartCoroutine(IntervalCoroutine());
        }
    }

    public void Trigger()
    {
        // With AlwaysReady, a new run can start while an earlier one is still waiting.
        if (IsReady || AlwaysReady)
            StartCoroutine(TriggerCoroutine());
    }

    IEnumerator TriggerCoroutine()
    {
        IsTriggered = true;
        IsReady = false;
        OnStart();
        yield return CoroutineUtil.WaitForSeconds(Duration);
        IsTriggered = false;
        OnStop();
        yield return CoroutineUtil.WaitForSeconds(Cooldown);
        IsReady = true;
    }

    IEnumerator IntervalCoroutine()
    {
        // Loops until the component stops its coroutines. Calls that land during a run or its
        // cooldown do nothing unless AlwaysReady is set.
        while (true)
        {
            yield return CoroutineUtil.WaitForSeconds(Interval);
            Trigger();
        }
    }
}
