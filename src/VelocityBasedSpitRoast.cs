using UnityEngine;

/// <summary>
/// This script extends SpitRoast_02 to have the rotation of that script to be based on the velocity of the player.
/// All attributes are in place, but when they are altered within the inspector of the unity editor, they will be
/// overridden by the values that are instantiated through this extension as seen in the Reset() method.
/// </summary>
public class VelocityBasedSpitRoast : SpitRoast_02
{
   [SerializeField] private Transform vehicleTransform;
   [SerializeField] private float     maxRPS         = 10f;
   [SerializeField] private float     maxRPSVelocity = 30f;

   private float projectedVelocity;
   private Vector3 previousPosition;
   private PhysicalPlayer physicalPlayer;

   #region EditorValues
   /// <summary>
   /// Editor-only defaults: spin around the local right axis and take the parent as the vehicle.
   /// </summary>
   private void Reset()
   {
      if (!Constants.IS_EDITOR) return;

      this.Axis = Vector3.right;
      this.Space = Space.Self;
      this.vehicleTransform = this.transform.parent;
   }
   #endregion

   /// <summary>
   /// Falls back to the parent when the inspector leaves the vehicle empty.
   /// </summary>
   private void Awake()
   {
      if (this.vehicleTransform == null)
      {
         this.vehicleTransform = this.transform.parent;
      }
   }

   public override void OnUpdate(float deltaTime)
   {
      base.OnUpdate(deltaTime);

      this.physicalPlayer = SingleSceneSingleton<LevelManager>.Instance.PhysicalPlayer;
      // With no physical player, speed comes from the position change per frame. previousPosition
      // briefly holds that velocity before it takes the current position.
      if (this.physicalPlayer == null)
      {
         this.previousPosition = (this.vehicleTransform.position - this.previousPosition) / deltaTime;
         this.projectedVelocity = Vector3.Dot(this.previousPosition, this.vehicleTransform.forward);
         this.previousPosition = this.vehicleTransform.position;
      }
      else
      {
         this.projectedVelocity = Vector3.Dot(this.physicalPlayer.Rigidbody.velocity, this.vehicleTransform.forward);
      }

      // Maps forward speed from -maxRPSVelocity to +maxRPSVelocity onto -maxRPS to +maxRPS,
      // clamped beyond. With the defaults, speed 15 gives t = 0.75 and 5 RPS.
      this.RPS = Mathf.Lerp(-this.maxRPS, this.maxRPS, (this.maxRPSVelocity + this.projectedVelocity) / (this.maxRPSVelocity * 2));
   }
}
