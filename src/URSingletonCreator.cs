/*
 * Starts the game's singletons from a coroutine Start, one per frame in a fixed order, with short
 * pauses before the first group and before UnityIAP. It waits until GameController has both its
 * data sheet and player data before starting ads and the singletons after them. Tapjoy starts only
 * with full consent, and SplashScreenShower.IsWaitingToLoadNewScene is cleared last.
 */
using System.Collections;
using UnityEngine;
using SelriNex.Unity;

public class URSingletonCreator : MonoBehaviour
{
   private bool hasClickedPrivacyPolicy;
   [SerializeField] private Daltavik DaltavikSDK;

   private IEnumerator Start()
   {
      if (GameController.debugMessagesActive) Debug.LogFormat("[SINGLETON START] Time in seconds since startup = {0}", Time.realtimeSinceStartup);

      // This fixes the game making an error sound when coming back which was caused by the IOUtil
      // setting the iOS speakers to ambient (See the IOS plugin UnitySpeakers)
      yield return CoroutineUtil.WaitForSeconds(0.1f);

      Singleton<IOUtil>.Init();
      Singleton<TSLocalization>.Init();

      // Each yield return null moves the next Init onto a later frame instead of doing all the
      // work in one frame.
      yield return null;

      DaltavikSDK.Initialize();
      yield return CoroutineUtil.WaitForSeconds(0.05f);
      Singleton<UnityIAP>.Init();

      yield return null;
      InitializeFirebase();

      yield return null;
      Singleton<SocialNetworkWrapper>.Init();

      yield return null;
      Singleton<SocialAchievements>.Init();

      yield return null;
      Singleton<SocialLeaderboards>.Init();

      yield return null;
      Singleton<LeaderboardController>.Init();

      yield return null;
      Singleton<Tutorial>.Init();

      yield return null;
      Singleton<GameController>.Init();

      yield return null;

      // Polls every frame with no timeout; if either value stays null, none of the later
      // singletons start and the splash flag is never cleared.
      while (GameController.DataSheet == null || GameController.PlayerData == null)
      {
         yield return null;
      }

      yield return null;
      Singleton<DaltavikAds>.Init();

      yield return null;

      if (DaltavikHelper.UserHasGivenFullConsent())
      {
         Singleton<TapjoyWrapper>.Init();

         yield return null;
      }

      Singleton<InputController>.Init();

      yield return null;
      Singleton<DailyChallengeController>.Init();

      yield return null;
      Singleton<SuperPrize>.Init();

      yield return null;

      if (GameController.debugMessagesActive) Debug.LogFormat("[SINGLETON END] Time in seconds since startup = {0}", Time.realtimeSinceStartup);

      SplashScreenShower.IsWaitingToLoadNewScene = false;
   }

   private void OnUpdatedPrivacyPolicyStatus(bool accepted)
   {
      if (GameController.debugMessagesActive) Debug.Log("Has accepted privacy policy : " + accepted);

      this.hasClickedPrivacyPolicy = true;
   }

   private void InitializeFirebase()
   {
   }
}
