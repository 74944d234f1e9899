using SelriNex.Unity.Base.SDK;
using UnityEngine;

/// <summary>
/// Helper methods for centralization across the project. Anything plugin-related should be placed here.
/// </summary>
public class DaltavikHelper
{
    /// <summary>
    /// Gets whether or not the user has given PersonalizedAds consent.
    /// </summary>
    /// <returns><c>true</c>, if user has given PersonalizedAds consent was ued, <c>false</c> otherwise.</returns>
    public static bool UserHasGivenPersonalizedAdsConsent()
    {
        // Always returns false, so every caller treats the user as not having given personalized
        // ads consent.
        return false;
    }

    /// <summary>
    /// Gets whether or not the user has given full consent.
    /// </summary>
    /// <returns><c>true</c>, if user has given full consent was ued, <c>false</c> otherwise.</returns>
    public static bool UserHasGivenFullConsent()
    {
        // Always returns false, like the check above.
        return false;
    }

    /// <summary>
    /// Gets whether or not the user has selected to remove ads via the server.
    /// </summary>
    /// <returns><c>true</c>, if user has no ad settings, <c>false</c> otherwise.</returns>
    public static bool UserHasNoAdsSetting()
    {
        // The trailing && false makes this false in every build, editor included.
        return Constants.IS_EDITOR && false;
    }
}
