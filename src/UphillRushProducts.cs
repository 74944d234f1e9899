/*
 * Serializable bundle of what a purchase grants: a diamond count plus pack, character and ride
 * identifiers and non-consumable product IDs.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UphillRushProducts
{
    public int diamonds;
    /// <summary>
    /// The lists start empty, not null, so adding to them needs no check.
    /// </summary>
    public List<int> packIds = new List<int>();
    public List<string> characterIds = new List<string>();
    public List<string> rideIds = new List<string>();
    public List<string> effectiveNonConsumableProductIds = new List<string>();
}
