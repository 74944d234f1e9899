/// <summary>
/// Keeps track of when the VIP should be promoted
/// </summary>
public static class VIPPromotionData
{
   /// <summary>
   /// True on regular iOS builds once the played count reaches gamesPerPopup, e.g. after the second
   /// MarkGamePlayed with the default of 2.
   /// </summary>
   public static bool ShouldShowLevelSelectPopup => Constants.GAME_TYPE == GameType.REGULAR && Constants.OPERATING_TYPE == OperatingType.IOS && !(gamesPlayedSinceLastPopup < gamesPerPopup);

   private static int gamesPlayedSinceLastPopup = 0;
   private static int gamesPerPopup;

   /// <summary>
   /// Runs on first use of the class, so GameController.DataSheet must be loaded by then; a failed
   /// lookup falls back to 2.
   /// </summary>
   static VIPPromotionData()
   {
      if (!GameController.DataSheet.Settings.TryGetInt("games_between_vip_popup", out gamesPerPopup))
      {
         gamesPerPopup = 2;
      }
   }

   public static void MarkLevelSelectPopupShown() => gamesPlayedSinceLastPopup = 0;
   public static void MarkGamePlayed() => gamesPlayedSinceLastPopup++;
}
