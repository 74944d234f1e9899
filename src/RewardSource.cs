/*
 * Lists where a granted reward comes from; Other is 0 and so the default.
 */
using UnityEngine;


public enum RewardSource
{
    /// <summary>
    /// Values are implicit, so IAPPack is 22, and inserting a member shifts every later one.
    /// </summary>
    Other,
    FacebookConnect,
    Video,
    DailyBonus,
    PrizeWheel,
    LevelUp,
    DailyChallenge,
    IAP,
    Purchase,
    Achievement,
    FreeReward,
    Chest,
    CoinDoublerResultsScreen,
    RewardDoubler,
    SpinAgainPrizeWheel,
    DailyQuest,
    DailyQuestGrandPrizeChest,
    SpecialOffer,
    SuperPrize,
    CoinRewardDoubler,
    DailyBonusFinal,
    OfferWall,
    IAPPack
}
