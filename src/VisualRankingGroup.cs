using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Visual representational class for a ranking, specified in the DataRankings importer.
/// </summary>
[Serializable]
public class VisualRankingGroup
{
   /// <summary>
   /// One Rank per displayed row.
   /// </summary>
   public Rank[] ranksInGroup;

   [Serializable]
   public class Rank
   {
      [SerializeField] private Text rankText = null;
      [SerializeField] private Text nameText = null;
      [SerializeField] private Text scoreText = null;

      private GameController GameController => Singleton<GameController>.Instance;

      /// <summary>
      /// Each missing Text reference is skipped, so a row can show only some of its columns.
      /// </summary>
      public void SetRanking(string rank, string name, float score, bool isUser)
      {
         // White by default. The user's own row is shown in yellow.
         Color resultColor = new Color(1f, 1f, 1f, 1f);

         if (isUser)
         {
            // Highlight the color of the user
            resultColor = new Color(1f, 0.925f, 0f, 1f);
         }

         if (this.rankText != null)
         {
            this.rankText.text = rank;
            this.rankText.color = resultColor;
         }

         if (this.nameText != null)
         {
            this.nameText.text = name;
            this.nameText.color = resultColor;
         }

         if (this.scoreText != null)
         {
            // Uses float.ToString, so a fractional score shows its decimals.
            this.scoreText.text = score.ToString();
            this.scoreText.color = resultColor;
         }
      }

      public void SetRanking(ScoreRankResponse ranking)
      {
         Color resultColor = new Color(1f, 1f, 1f, 1f);

         if (ranking.IsUser)
         {
            // Highlight the color of the user
            resultColor = new Color(1f, 0.925f, 0f, 1f);
         }

         // Set the rank on the object
         if (this.rankText != null)
         {
            // A score of 0 shows "-" in place of a rank. Otherwise Rank is zero-based, so Rank 0
            // shows as "1".
            if (ranking.Score == 0) this.rankText.text = "-";
            else this.rankText.text = (ranking.Rank + 1).ToString();

            this.rankText.color = resultColor;
         }

         // Set the user name on the object
         if (this.nameText != null)
         {
            this.nameText.text = ranking.Name;
            this.nameText.color = resultColor;
         }

         // Set the score on the object
         if (this.scoreText != null)
         {
            this.scoreText.text = ranking.Score.ToString();
            this.scoreText.color = resultColor;
         }
      }
   }
}
