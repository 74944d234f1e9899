/*
 * Compares dotted version strings numerically, segment by segment, so "1.10" ranks above "1.9";
 * usable as an IComparer<string>.
 */
using System;
using System.Collections.Generic;

public class VersionComparer : IComparer<string>
{
   public static int CompareVersions(string primary, string secondary)
   {
      // Either side null counts as primary greater, even when both are null.
      if (primary == null || secondary == null)
      {
         return 1;
      }

      var p = primary.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
      var s = secondary.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

      // Only the shared prefix is compared, so "1.2" equals "1.2.5"; unparsable segments count as
      // 0.
      for (var i = 0; i < p.Length && i < s.Length; i++)
      {
         int parsedP = 0;
         int parsedS = 0;
         int.TryParse(p[i], out parsedP);
         int.TryParse(s[i], out parsedS);

         if (parsedP > parsedS)
         {
            return 1;
         }

         if (parsedP < parsedS)
         {
            return -1;
         }
      }

      return 0;
   }

   public int Compare(string primary, string secondary)
   {
      return CompareVersions(primary, secondary);
   }
}
