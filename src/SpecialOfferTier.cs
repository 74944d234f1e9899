/*
 * Offer tiers are numbered 1 to 3, with None at 0 as the default.
 */
using UnityEngine;

public enum SpecialOfferTier
{
    None,
    Tier1,
    Tier2,
    Tier3
}
