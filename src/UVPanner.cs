/*
 * Scrolls a material's _MainTex and _Normal offsets together every frame at xSpeed and ySpeed per
 * second, and resets both to zero when the component is destroyed.
 */
using UnityEngine;

public class UVPanner : MonoBehaviour
{
   public Material Material;
   public float xSpeed;   
   public float ySpeed;
   private Vector2 offset;
   /// <summary>
   /// -1 marks an ID not yet fetched; the properties cache it on first use.
   /// </summary>
   private int maintexShaderId = -1;
   private int normalShaderId = -1;

   private int MainTexShaderId
   {
      get
      {
         if (this.maintexShaderId == -1)
         {
            this.maintexShaderId = Shader.PropertyToID("_MainTex");
         }
         return this.maintexShaderId;
      }
   }

   private int NormalShaderId
   {
      get
      {
         if (this.normalShaderId == -1)
         {
            this.normalShaderId = Shader.PropertyToID("_Normal");
         }
         return this.normalShaderId;
      }
   }

   public void Update()
   {
      // Scaled by frame time, so ySpeed 0.5 adds 0.5 per second at any frame rate.
      offset.y += Time.deltaTime * ySpeed;
      offset.x += Time.deltaTime * xSpeed;

      Material.SetTextureOffset(this.MainTexShaderId, offset);
      Material.SetTextureOffset(this.NormalShaderId, offset);
   }

   private void OnDestroy()
   {
      Material.SetTextureOffset(this.MainTexShaderId, Vector2.zero);
      Material.SetTextureOffset(this.NormalShaderId, Vector2.zero);
   }
}
