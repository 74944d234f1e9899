/*
 * Button handlers that play background effect groups in or out, and push or pop either a test view
 * controller or the reward navigation controller on the main navigation controller, animated.
 */
using TSGUI;
using UnityEngine;

public class DaltavikRewardTester : MonoBehaviour
{
   [SerializeField] private TSEffectsGroup backgroundIn;
   [SerializeField] private TSEffectsGroup backgroundOut;
   [SerializeField] private TSViewController testViewController;
   [ReadOnly, SerializeField] private TSNavigationController rewardController;
   [ReadOnly, SerializeField] private TSNavigationController navigationController;

   /// <summary>
   /// Shared by both push pairs, so only one view is shown at a time and a repeat "in" press is
   /// ignored until an "out" press clears it.
   /// </summary>
   private bool showingAView;
   
   public void OnBackgroundInPress()
   {
      backgroundIn.Play(true);
   }
   
   public void OnBackgroundOutPress()
   {
      backgroundOut.Play(true);
   }
   
   public void OnVCInPress()
   {
      if (!showingAView) navigationController.PushViewController(testViewController, true);
      
      showingAView = true;
   }
   
   public void OnVCOutPress()
   {
      if (showingAView) navigationController.PopViewController(true);

      showingAView = false;
   }
   
   public void OnRewardInPress()
   {
      if (!showingAView) navigationController.PushNavigationController(rewardController, true, true);

      showingAView = true;
   }
   
   public void OnRewardOutPress()
   {
      // The reward stack is popped through its own controller.
      if (showingAView) rewardController.PopViewController(true);

      showingAView = false;
   }
}
