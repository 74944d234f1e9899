/// <summary>
/// Class that offers methods to convert a VIPVersion enum with an Integer, and for binding behavior to a VIP version.
/// </summary>
public static class VIPVersionHelper
{
   /// <summary>
   /// Only 0 and 1 map to versions. Any other value gives UNKNOWN.
   /// </summary>
   public static VIPVersion IntToVIPVersion(int versionInt)
   {
      if (versionInt == 0)
      {
         return VIPVersion.ALL_RIDES_CHARACTERS;
      }
      else if (versionInt == 1)
      {
         return VIPVersion.IAP_RIDES_AND_WORLDS;
      }

      return VIPVersion.UNKNOWN;
   }

   /// <summary>
   /// Reverse of IntToVIPVersion. Returns -1 for any version without a number.
   /// </summary>
   public static int VIPVersionToInt(VIPVersion version)
   {
      switch (version)
      {
         case VIPVersion.ALL_RIDES_CHARACTERS: return 0;
         case VIPVersion.IAP_RIDES_AND_WORLDS: return 1;
      }

      return -1;
   }

   /// <summary>
   /// Check if the specified level is unlocked controlled by the data sheet when the player 
   /// has paid for the VIP version.
   /// </summary>
   public static bool IsLevelUnlockedForVIPVersion(this VIPVersion vip, DataLevel level)
   {
      // Only IAP_RIDES_AND_WORLDS unlocks levels. It does so by listing their ids in the
      // comma-separated "vip_level_unlocks" setting. Entries that do not parse as ints are
      // skipped.
      switch (vip)
      {
         case VIPVersion.IAP_RIDES_AND_WORLDS:
            string[] vipVersionLevelUnlocks = DataSettingsModel.SeparateStringByComma(GameController.DataSheet.Settings.Get("vip_level_unlocks"));

            for (int i = 0; i < vipVersionLevelUnlocks.Length; ++i)
            {
               int idResult = 0;

               if (int.TryParse(vipVersionLevelUnlocks[i], out idResult) && idResult == level.id)
               {
                  return true;
               }
            }

            break;
         default:
            break;
      }

      return false;
   }
}
