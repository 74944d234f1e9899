/*
 * Keeps the in-app purchase product ids as static fields, grouped into subscriptions, a no-ads
 * product and one array per product category. Two helpers check whether an id belongs to a given
 * array, using exact, case-sensitive string equality.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Holds the ids used for the URIAP configuration.
/// NOTES: We have to put the id's in an UTF-8 friendly way to use in the interfaces.
/// There are issues with generating Xcode build with weird characters (mainly the -)
/// </summary>
public static class URIAPIds
{
    #region Subscriptions
    public static readonly string SubscriptionWeekly = "com.thrillrush.subscriptionnew";
    public static readonly string OldSubscriptionWeekly = "com.thrillrush.subscription";
    public static readonly string OldSubscriptionMonthly = "com.thrillrush.subscriptionmontly";
    public static readonly string OldSubscriptionYearly = "com.thrillrush.subscriptionyearly";
    /// <summary>
    /// These list initializers read the string fields declared above them. Static field
    /// initializers run in textual order, so moving these lines above those fields would fill the
    /// lists with nulls.
    /// </summary>
    public static readonly List<string> OldVIPSubscriptionProducts = new List<string>() { OldSubscriptionWeekly, OldSubscriptionMonthly, OldSubscriptionYearly };
    /// <summary>
    /// Only the current weekly subscription counts as a current VIP product; the three older ids
    /// are kept in the separate list above.
    /// </summary>
    public static readonly List<string> VIPSubscriptionProducts = new List<string>() { SubscriptionWeekly };
    #endregion
    public static readonly string NoAdsProduct = "com.thrillrush.noads";

    /// <summary>
    /// Store, pack, character, ride, misc and fake ids are kept in separate arrays; only
    /// StoreProducts and FakeProducts have lookup helpers here.
    /// </summary>
    public static readonly string[] StoreProducts = new string[] { "com.thrillrush.diamondpack2", "com.thrillrush.diamondpack3",
                                                                 "com.thrillrush.diamondpack4", "com.thrillrush.diamondpack5",
                                                                 "com.thrillrush.diamondpack6", "com.thrillrush.diamondsale",
                                                                 "com.thrillrush.diamondsale2"};

    public static readonly string[] PackProducts = new string[] { "com.thrillrush.usapack", "com.thrillrush.armypack",
                                                                "com.thrillrush.goldpack", "com.thrillrush.firepack",
                                                                "com.thrillrush.allvehiclepack", "com.thrillrush.alloutfits",
                                                                "com.thrillrush.animalpack", "com.thrillrush.alloutfitsvehiclespack",
                                                                "com.thrillrush.ridepack1", "com.thrillrush.ridepack2",
                                                                "com.thrillrush.ridepack3", "com.thrillrush.neonpack", 
                                                                "com.thrillrush.halloween", "com.thrillrush.christmaspack",
                                                                "com.thrillrush.lights", "com.thrillrush.pink",
                                                                "com.thrillrush.robot", "com.thrillrush.unicorn"};

    public static readonly string[] CharacterProducts = new string[] { "com.thrillrush.superhero" };

    public static readonly string[] RideProducts = new string[] { "com.thrillrush.superhero" };

    public static readonly string[] MiscProducts = new string[] {"com.thrillrush.unlockallworlds"};

    public static readonly string[] FakeProducts = new string[] { "com.thrillrush.allridespacksale", "com.thrillrush.allcharacterssale",
                                                                "com.thrillrush.armypacksale", "com.thrillrush.alloutfitsvehiclespacksale",
                                                                "com.thrillrush.neonpacksale"};

    public static bool IsStoreProduct(string productId)
    {
        // Array.Exists stops at the first element equal to productId. A null or unknown id matches
        // nothing, so the result is false.
        return Array.Exists<string>(StoreProducts, x => x == productId);
    }

    public static bool IsFakeProduct(string productId)
    {
        // Runs the same exact-match test as IsStoreProduct, but over FakeProducts.
        return Array.Exists<string>(FakeProducts, x => x == productId);
    }
}
