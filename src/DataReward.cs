/*
 * Represents one reward bundle: numeric amounts for diamonds, gold, xp, score and three power-ups,
 * plus an otherPrizes string of comma-separated content identifiers. Most constructors route each
 * type/amount pair through SetTypeAndAmounts, which overwrites or adds to the matching field. It
 * also sends unowned characters and rides and any other identifiers into otherPrizes, and pays
 * gold compensation for ones already owned. The query methods read the fields back in one fixed
 * priority order, and CreateRewardCollection with its static helpers splits the bundle into
 * SingleReward entries typed by identifier prefix or by IdentifierUtil.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using StringExt;

[System.Serializable]
public class DataReward
{
  public ObscuredInt diamondAmount;

  public ObscuredInt goldAmount;

  public int xpAmount;

  public int scoreAmount;

  public int coinDoublerAmount;
  public int shieldAmount;
  public int superHeroAmount;

  /// <summary>
  /// Identifiers that are not plain amounts, joined by ", "; null or empty means none.
  /// </summary>
  public ObscuredString otherPrizes;

  public DataReward()
      { }

  /// <summary>
  /// Copies diamonds, gold and experience only; power-up amounts keep their default 0, and no
  /// ownership check or compensation runs.
  /// </summary>
  public DataReward(RewardDataRecord record)
  {
    diamondAmount = record.diamonds;
    goldAmount = record.gold;
    xpAmount = record.experience;
    scoreAmount = 0;
    otherPrizes = string.Empty;
  }

  public DataReward(int diamond, int gold, int xp, int score, string other)
  {
    diamondAmount = diamond;
    goldAmount = gold;
    xpAmount = xp;
    scoreAmount = score;
    otherPrizes = other;
  }

  /// <summary>
  /// Assigns fields directly without SetTypeAndAmounts, so identifiers in other are kept verbatim
  /// whether or not the player owns them.
  /// </summary>
  public DataReward(int diamond, int gold, int xp, int score, int coinDoubler, int shield, int superHero, string other)
  {
    diamondAmount = diamond;
    goldAmount = gold;
    xpAmount = xp;
    scoreAmount = score;

    coinDoublerAmount = coinDoubler;
    shieldAmount = shield;
    superHeroAmount = superHero;

    otherPrizes = other;
  }

  public DataReward(SingleReward singleReward)
  {
    // amount starts at 1, but int.TryParse writes 0 when rewardValue is not a number, for example
    // an identifier. Identifier types ignore the amount anyway.
    int amount = 1;
    int.TryParse(singleReward.rewardValue, out amount);
    //it will be a single reward and will not be additional.
    SetTypeAndAmounts(singleReward.rewardType, amount, false);
  }

  public DataReward(List<SingleReward> singleRewards)
  {

    // Example: entries ("gold","100") and ("gold","50") give goldAmount 150, and two identifier
    // entries build otherPrizes as "A, B".
    for (int i = 0; i < singleRewards.Count; ++i)
    {
      int amount = 1;
      SingleReward current = singleRewards[i];
      int.TryParse(current.rewardValue, out amount);
      //every reward is added to the previous ones.
      SetTypeAndAmounts(current.rewardType, amount, true);
    }
  }

  public DataReward(string type, int amount)
  {
    SetTypeAndAmounts(type, amount);
  }

  /// <summary>
  /// Only the diamond, gold and xp reward types are mapped; None and any other type log an error
  /// and leave every amount at 0.
  /// </summary>
  public DataReward(URQuest dailyQuest)
  {

    switch (dailyQuest.RewardType)
    {
      case (QuestRewardType.None): Debug.LogErrorFormat("No rewardtype was being set for quest {0} ", dailyQuest.Identifier); break;
      case (QuestRewardType.DIAMONDS): diamondAmount = dailyQuest.RewardQuantity; break;
      case (QuestRewardType.GOLD): goldAmount = dailyQuest.RewardQuantity; break;
      case (QuestRewardType.XP): xpAmount = dailyQuest.RewardQuantity; break;
      default: Debug.LogErrorFormat("No rewardtype was being set for quest {0} ", dailyQuest.Identifier); break;
    }
  }

  public DataReward(PrizeWheelOptionData option)
  {
    SetTypeAndAmounts(option.type, option.amount);
  }

  public DataReward(DataSpecialOfferRow option)
  {
    SetTypeAndAmounts(option.type, option.amount);
  }

  /// <summary>
  /// Each row is added cumulatively, so repeated types sum and identifiers accumulate in
  /// otherPrizes.
  /// </summary>
  public DataReward(List<DataSpecialOfferRow> rewards)
  {
    for (int i = 0; i < rewards.Count; ++i)
    {
      DataSpecialOfferRow option = rewards[i];
      SetTypeAndAmounts(option.type, option.amount, true);
    }
  }

  private static ParsedDataSheet DataSheet
  {
    get { return GameController.DataSheet; }
  }

  /// <summary>
  /// Handles one type/amount pair. A known amount type goes to its field, replacing the value
  /// unless cumulative. A character or ride id the player has not unlocked goes into otherPrizes;
  /// one already unlocked is left out of otherPrizes but counts toward gold compensation. Prize
  /// wheel ids and any unrecognised type also go into otherPrizes.
  /// </summary>
  private void SetTypeAndAmounts(string type, int amount, bool cumulative = false)
  {
    // Collects at most one identifier per call, written with a trailing ", " that the block below
    // strips.
    string invalidIdentifiers = string.Empty;
    int containedRidesAndCharc = 0;

    if (type == "diamond")
    {
      if (cumulative)
      {
        diamondAmount = diamondAmount + amount;
      }
      else
      {
        diamondAmount = (ObscuredInt)amount;
      }
    }
    else if (type == "gold")
    {
      if (cumulative)
      {
        goldAmount = goldAmount + amount;
      }
      else
      {
        goldAmount = (ObscuredInt)amount;
      }
    }
    else if (type == "xp")
    {
      if (cumulative)
      {
        xpAmount = xpAmount + amount;
      }
      else
      {
        xpAmount = amount;
      }
    }
    else if (type == "score")
    {
      if (cumulative)
      {
        scoreAmount = scoreAmount + amount;
      }
      else
      {
        scoreAmount = amount;
      }
    }
    else if (type == "PU_SuperHero")
    {
      if (cumulative)
      {
        superHeroAmount = superHeroAmount + amount;
      }
      else
      {
        superHeroAmount = amount;
      }
    }
    else if (type == "PU_Shield")
    {
      if (cumulative)
      {
        shieldAmount = shieldAmount + amount;
      }
      else
      {
        shieldAmount = amount;
      }
    }
    else if (type == "PU_CoinDoubler")
    {
      if (cumulative)
      {
        coinDoublerAmount = coinDoublerAmount + amount;
      }
      else
      {
        coinDoublerAmount = amount;
      }
    }
    else if (IdentifierUtil.IsCharacterId(type))
    {
      // Reads live player unlock state, so GameController.PlayerData must be loaded, and the same
      // data yields a different reward once the player owns the character.
      if (!GameController.PlayerData.CharacterUnlocks.HasUnlocked(type))
      {
        invalidIdentifiers += type + ", ";
      }
      else
      {
        containedRidesAndCharc++;
      }
    }
    else if (IdentifierUtil.IsRideId(type))
    {
      if (!GameController.PlayerData.RideUnlocks.HasUnlocked(type))
      {
        invalidIdentifiers += type + ", ";
      }
      else
      {
        containedRidesAndCharc++;
      }
    }
    else if (IdentifierUtil.IsPrizeWheelId(type))
    {
      invalidIdentifiers += type + ", ";
    }
    else
    {
      invalidIdentifiers += type + ", ";
    }

    // A length above 2 means a real identifier precedes the ", "; an empty type yields just ", "
    // and is dropped. Non-cumulative calls replace otherPrizes, while cumulative ones append to
    // any existing list.
    if (invalidIdentifiers.Length > 2)
    {
      string collected = invalidIdentifiers.Substring(0, invalidIdentifiers.Length - 2);
      otherPrizes = (cumulative && !string.IsNullOrEmpty(otherPrizes)) ? (string)otherPrizes + ", " + collected : collected;
    }      

    // Example: a setting value of "50" and one already unlocked character add 50 to whatever gold
    // is already set, in both modes. A missing, non-numeric or non-positive setting adds nothing.
    int charRideDuplicateCompensation = 0;
    string goldCompensation = GameController.DataSheet.Settings.Get("chest_duplicate_gold_compensation");
    if (!string.IsNullOrEmpty(goldCompensation) && int.TryParse(goldCompensation, out charRideDuplicateCompensation) && charRideDuplicateCompensation > 0)
    {
      goldAmount = goldAmount + charRideDuplicateCompensation * containedRidesAndCharc;
    }
  }

  /// <summary>
  /// Counts each non-zero amount as one item and a non-empty otherPrizes as one item, however many
  /// identifiers it lists. Gold 100 alone is single, gold 100 plus "A" is not, and "A, B" alone is.
  /// </summary>
  public bool IsSingleReward()
  {
    int rewardCount = 0;
    if (diamondAmount != 0)
    {
      rewardCount = rewardCount + 1;
    }
    if (goldAmount != 0)
    {
      rewardCount = rewardCount + 1;
    }
    if (xpAmount != 0)
    {
      rewardCount = rewardCount + 1;
    }
    if (scoreAmount != 0)
    {
      rewardCount = rewardCount + 1;
    }
    if (superHeroAmount != 0)
    {
      rewardCount = rewardCount + 1;
    }
    if (coinDoublerAmount != 0)
    {
      rewardCount = rewardCount + 1;
    }
    if (shieldAmount != 0)
    {
      rewardCount = rewardCount + 1;
    }
    if (!string.IsNullOrEmpty(otherPrizes))
    {
      rewardCount = rewardCount + 1;
    }
    return rewardCount == 1;
  }

  /// <summary>
  /// If this reward is single, this will return the value.
  /// </summary>
  public string GetSingleRewardAsString(string optionalFormat = "")
  {
    // Checks amounts in fixed priority (diamond, gold, xp, score, super hero, shield, coin
    // doubler) and formats the first non-zero one. Returns null when only otherPrizes is set.
    if (diamondAmount != 0)
    {
      return diamondAmount.ToString(optionalFormat);
    }
    if (goldAmount != 0)
    {
      return goldAmount.ToString(optionalFormat);
    }
    if (xpAmount != 0)
    {
      return xpAmount.ToString(optionalFormat);
    }
    if (scoreAmount != 0)
    {
      return scoreAmount.ToString(optionalFormat);
    }
    if (superHeroAmount != 0)
    {
      return superHeroAmount.ToString(optionalFormat);
    }
    if (shieldAmount != 0)
    {
      return shieldAmount.ToString(optionalFormat);
    }
    if (coinDoublerAmount != 0)
    {
      return coinDoublerAmount.ToString(optionalFormat);
    }
    return null;
  }

  /// <summary>
  /// Emits one SingleReward per non-zero amount in priority order, keyed by the same type strings
  /// SetTypeAndAmounts accepts, then one per otherPrizes entry. Unrecognised entries come through
  /// as empty SingleReward values.
  /// </summary>
  public List<SingleReward> CreateRewardCollection()
  {
    List<SingleReward> singleRewards = new List<SingleReward>();

    if (diamondAmount != 0)
    {
      singleRewards.Add(new SingleReward("diamond", diamondAmount.ToString()));
    }
    if (goldAmount != 0)
    {
      singleRewards.Add(new SingleReward("gold", goldAmount.ToString()));
    }
    if (xpAmount != 0)
    {
      singleRewards.Add(new SingleReward("xp", xpAmount.ToString()));
    }
    if (scoreAmount != 0)
    {
      singleRewards.Add(new SingleReward("score", scoreAmount.ToString()));
    }
    if (superHeroAmount != 0)
    {
      singleRewards.Add(new SingleReward("PU_SuperHero", superHeroAmount.ToString()));
    }
    if (shieldAmount != 0)
    {
      singleRewards.Add(new SingleReward("PU_Shield", shieldAmount.ToString()));
    }
    if (coinDoublerAmount != 0)
    {
      singleRewards.Add(new SingleReward("PU_CoinDoubler", coinDoublerAmount.ToString()));
    }
    List<SingleReward> otherSingle = GetAllSingleRewardsFromOtherPrizeString(otherPrizes);
    singleRewards.AddRange(otherSingle);
    return singleRewards;
  }

  /// <summary>
  /// Returns false with a default SingleReward when there is not exactly one item. It also returns
  /// false when the single item is in otherPrizes, since no branch below covers it.
  /// </summary>
  public bool TryGetSingleReward(out SingleReward singleReward)
  {
    singleReward = new SingleReward();
    if (!IsSingleReward())
    {
      return false;
    }
    if (diamondAmount != 0)
    {
      singleReward = new SingleReward("diamond", diamondAmount.ToString());
      return true;
    }
    else if (goldAmount != 0)
    {
      singleReward = new SingleReward("gold", goldAmount.ToString());
      return true;
    }
    else if (xpAmount != 0)
    {
      singleReward = new SingleReward("xp", xpAmount.ToString());
      return true;
    }
    else if (scoreAmount != 0)
    {
      singleReward = new SingleReward("score", scoreAmount.ToString());
      return true;
    }
    else if (superHeroAmount != 0)
    {
      singleReward = new SingleReward("PU_SuperHero", superHeroAmount.ToString());
      return true;
    }
    else if (shieldAmount != 0)
    {
      singleReward = new SingleReward("PU_Shield", shieldAmount.ToString());
      return true;
    }
    else if (coinDoublerAmount != 0)
    {
      singleReward = new SingleReward("PU_CoinDoubler", coinDoublerAmount.ToString());
      return true;
    }
    return false;
  }

  /// <summary>
  /// Splits only when ", " occurs, and the split itself is on ',' with trimming. So "A, B" gives A
  /// and B, while "A,B" stays one entry and is classified as a whole.
  /// </summary>
  public static List<SingleReward> GetAllSingleRewardsFromOtherPrizeString(string otherPrizes)
  {
    List<SingleReward> totalRewards = new List<SingleReward>();
    if (!string.IsNullOrEmpty(otherPrizes))
    {
      if (otherPrizes.Contains(", "))
      {
        string[] mulipleRewards = otherPrizes.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < mulipleRewards.Length; ++i)
        {
          string otherPrize = mulipleRewards[i].Trim();

          SingleReward nextRewardData = GetSingleRewardFromOtherPrizeString(otherPrize);
          totalRewards.Add(nextRewardData);
        }
      }
      else
      {
        SingleReward nextRewardData = GetSingleRewardFromOtherPrizeString(otherPrizes);
        totalRewards.Add(nextRewardData);
      }
    }
    return totalRewards;
  }

  /// <summary>
  /// Classifies by IdentifierUtil first, then by the PACK_ and DCL_ prefixes, then against the
  /// no-ads product id; the first match wins. An empty or unmatched string yields a default
  /// SingleReward.
  /// </summary>
  private static SingleReward GetSingleRewardFromOtherPrizeString(string otherPrize)
  {
    if (!string.IsNullOrEmpty(otherPrize))
    {
      if (IdentifierUtil.IsCharacterId(otherPrize))
      {
        return new SingleReward("character", otherPrize);
      }
      else if (IdentifierUtil.IsRideId(otherPrize))
      {
        return new SingleReward("ride", otherPrize);
      }
      else if (IdentifierUtil.IsPrizeWheelId(otherPrize))
      {
        return new SingleReward("prizewheel", otherPrize);
      }
      else if (otherPrize.StartsWithFast("PACK_"))
      {
        return new SingleReward("pack", otherPrize);
      }
      else if (otherPrize.StartsWithFast("DCL_"))
      {
        return new SingleReward("dailychallengeleague", otherPrize);
      }
      else if (otherPrize == URIAPIds.NoAdsProduct)
      {
        return new SingleReward("NoAds", "NoAds");
      }
    }
    else
    {
      return new SingleReward(); //Empty singlereward. return early
    }
    return new SingleReward();
  }

  /// <summary>
  /// Returns the type of the first non-zero amount in priority order, else the otherPrizes
  /// classification.
  /// </summary>
  public string GetSingleRewardType()
  {
    if (diamondAmount != 0)
    {
      return "diamond";
    }
    else if (goldAmount != 0)
    {
      return "gold";
    }
    else if (xpAmount != 0)
    {
      return "xp";
    }
    else if (scoreAmount != 0)
    {
      return "score";
    }
    else if (superHeroAmount != 0)
    {
      return "PU_SuperHero";
    }
    else if (shieldAmount != 0)
    {
      return "PU_Shield";
    }
    else if (coinDoublerAmount != 0)
    {
      return "PU_CoinDoubler";
    }
    return GetOtherPrizeType();
  }

  public bool HasOtherPrize()
  {
    return !string.IsNullOrEmpty(otherPrizes);
  }

  /// <summary>
  /// Uses a substring test over the whole list, and treats "RI_ALL" or "CH_ALL" in the list as
  /// matching any ride or character id respectively.
  /// </summary>
  public bool HasOtherPrize(string identifier)
  {
    string prizeResults = (string)otherPrizes ?? string.Empty;
    return (prizeResults.Contains(identifier) || (IdentifierUtil.IsRideId(identifier) && prizeResults.Contains("RI_ALL")) || (IdentifierUtil.IsCharacterId(identifier) && prizeResults.Contains("CH_ALL")));
  }

  /// <summary>
  /// Checks if this reward contains a content identifier. (Character, ride etc.) 
  /// </summary>
  public bool ContainsContentIdentifier(string contentIdentifier)
  {
    // Unlike HasOtherPrize, this compares each split entry as a whole, ignoring case.
    string otherPrize = otherPrizes;
    string[] othersSplit = StringExtensions.DatasheetSplit(otherPrize);
    return othersSplit.AnySafe(i => string.Equals(i, contentIdentifier, StringComparison.InvariantCultureIgnoreCase));
  }

  /// <summary>
  /// Classifies the whole otherPrizes string, not each entry, in the same order as the single-entry
  /// helper but without the no-ads case. Returns "otherprizes" when the string is empty or
  /// unmatched.
  /// </summary>
  public string GetOtherPrizeType()
  {
    if (!string.IsNullOrEmpty(otherPrizes))
    {
      if (IdentifierUtil.IsCharacterId(otherPrizes))
      {
        return "character";
      }
      else if (IdentifierUtil.IsRideId(otherPrizes))
      {
        return "ride";
      }
      else if (IdentifierUtil.IsPrizeWheelId(otherPrizes))
      {
        return "prizewheel";
      }
      else if (otherPrizes.StartsWithFast("PACK_"))
      {
        return "pack";
      }
      else if (otherPrizes.StartsWithFast("DCL_"))
      {
        return "dailychallengeleague";
      }
    }
    return "otherprizes";
  }

  /// <summary>
  /// Builds a sprite path from a resource directory plus a relative path. A character or ride found
  /// in the datasheet supplies its own large or small image path and returns at once. Otherwise a
  /// format with size and param slots is filled in: type "gold", param "gold" and SpriteSize.Small
  /// give the SHARED directory plus "GUI/General/Small/gold". Unknown characters and rides fall
  /// back to their GUI folder under the IP_SPECIFIC directory.
  /// </summary>
  public static string GetRewardIconPathByType(SpriteSize sprizeSize, string type, string param)
  {
    string ressourceIconPath = null;
    string sizePath = null;
    ResourceType resType = ResourceType.NONE;

    switch (type)
    {
      case ("PU_SuperHero"):
      case ("PU_Shield"):
      case ("PU_CoinDoubler"):
        ressourceIconPath = "GUI/General/{0}/{1}";
        resType = ResourceType.SHARED;
        break;
      case ("character"):
        {
          DataCharacter character = GameController.DataSheet.Characters.GetCharacterByIdentifier(param);
          resType = ResourceType.IP_SPECIFIC;

          if (character != null)
          {
            string path = ResourceTypeExtensions.GetDirectoryPath(resType);
            ressourceIconPath = (sprizeSize == SpriteSize.Large) ? character.GetLargeImagePath() : character.GetSmallImagePath();
            return path + ressourceIconPath;
          }
          else
          {
            ressourceIconPath = "GUI/Characters/{0}/{1}";
            break;
          }       
        }
      case ("ride"):
        {
          DataRide ride = GameController.DataSheet.Rides.GetRideByIdentifier(param);
          resType = ResourceType.IP_SPECIFIC;
          if (ride != null)
          {
            string path = ResourceTypeExtensions.GetDirectoryPath(resType);
            ressourceIconPath = (sprizeSize == SpriteSize.Large) ? ride.GetLargeImagePath() : ride.GetSmallImagePath();
            return path + ressourceIconPath;
          }
          else
          {
            ressourceIconPath = "GUI/Rides/{0}/{1}";
            break;
          }
        }
      default:
        {
          ressourceIconPath = "GUI/General/{0}/{1}";
          resType = ResourceType.SHARED;
          break;
        }
    }
    
    // All prize wheels share one icon, so the wheel identifier is replaced by the name
    // "prizewheel".
    if (type == "prizewheel")
    {
      param = "prizewheel";
    }
    // sizePath is still null here, so this always runs: Small for SpriteSize.Small and Large for
    // every other size.
    if (string.IsNullOrEmpty(sizePath))
    {
      switch (sprizeSize)
      {
        case (SpriteSize.Large): default: sizePath = "Large"; break;
        case (SpriteSize.Small): sizePath = "Small"; break;
      }
    }
    return ResourceTypeExtensions.GetDirectoryPath(resType) + string.Format(ressourceIconPath, sizePath, param);
  }
}
