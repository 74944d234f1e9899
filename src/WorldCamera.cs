/*
 * Scene singleton camera that eases toward a bounds-clamped target through two chained lerps per
 * frame, timed by unscaled time so Time.timeScale has no effect.
 */
using UnityEngine;

public class WorldCamera : SingleSceneSingleton<WorldCamera>
{
   [SerializeField] Vector3 BoundsLower = Vector3.zero;
   public Vector3 BoundsUpper = Vector3.zero;

   [SerializeField] float Smoothing;

   Vector3 targetPositionSmooth;
   Vector3 targetPosition;
   Vector3 lastTargetPosition = Vector3.zero;

   protected override void Awake()
   {
      SetInstance(this);
   }

   public void SetTarget(Vector3 pos, bool instant = false)
   {
      targetPosition.x = Mathf.Clamp(pos.x, BoundsLower.x, BoundsUpper.x);
      targetPosition.y = Mathf.Clamp(pos.y, BoundsLower.y, BoundsUpper.y);
      targetPosition.z = Mathf.Clamp(pos.z, BoundsLower.z, BoundsUpper.z);

      if (instant)
         transform.localPosition = targetPositionSmooth = targetPosition;
   }

   /// <summary>
   /// The delta is added to the already clamped target, so pushes beyond a bound do not pile up.
   /// </summary>
   public void MoveTarget(Vector3 delta, bool instant = false)
   {
      this.SetTarget(targetPosition + delta, instant);
   }

   void Update()
   {
      if (lastTargetPosition == targetPosition)
         return;

      // Same smoothing function as used in Mecanim: exp2 instead of exp
      float factor = 1f - Mathf.Pow(2f, -Time.unscaledDeltaTime / Smoothing);
      targetPositionSmooth = Vector3.Lerp(targetPositionSmooth, targetPosition, factor);
      transform.localPosition = Vector3.Lerp(transform.localPosition, targetPositionSmooth, factor);
      // Vector3 == is approximate, so the camera settles once within a tiny distance of the
      // target.
      if (transform.localPosition == targetPosition)
         lastTargetPosition = targetPosition;
   }
}
