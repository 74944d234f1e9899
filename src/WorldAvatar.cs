/*
 * Scene singleton that hops its object along a parabola; JumpTo stops any hop in progress and
 * starts from the current position, so a redirected hop begins mid-air.
 */
using UnityEngine;
using System.Collections;

public class WorldAvatar : SingleSceneSingleton<WorldAvatar>
{
   [SerializeField] float JumpHeight;
   [SerializeField] float JumpDuration;

   Coroutine ActiveJump;

   protected override void Awake()
   {
      SetInstance(this);
   }

   public void JumpTo(Vector3 pos, bool instant = false)
   {
      if (ActiveJump != null)
         StopCoroutine(ActiveJump);

      // instant passes a zero duration, which lands on pos in the first frame.
      ActiveJump = StartCoroutine(Jump(transform.position, pos, JumpHeight, instant ? 0f : JumpDuration));
   }
   
   IEnumerator Jump(Vector3 start, Vector3 end, float height, float duration)
   {
      float startTime = Time.time;
      float jumpTime = 0f;;
      
      do
      {
         if (duration > 0f)
            jumpTime = Mathf.Min((Time.time - startTime) / duration, 1f);
         else
            jumpTime = 1f;

         Vector3 newPos = Vector3.Lerp(start, end, jumpTime);
         // Normalized height along the path, zero at both ends
         newPos.y += jumpTime * (1f - jumpTime) * 4f * height;
         transform.position = newPos;

         yield return null;
      } while (jumpTime < 1f);
   }
}
