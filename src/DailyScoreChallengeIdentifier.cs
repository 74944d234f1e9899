/*
 * Short-backed league tiers are numbered 0 to 3, and each carries an Identifier label string.
 */
using UnityEngine;


public enum DailyScoreChallengeIdentifier : short
{
    [Identifier ("None")] None = 0,
    [Identifier ("Bronze")] Bronze = 1,
    [Identifier ("Silver")] Silver = 2,
    [Identifier ("Gold")]   Gold = 3
}
