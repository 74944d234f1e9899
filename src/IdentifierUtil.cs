using StringExt;

public class IdentifierUtil
{
    public static bool IsCharacterId ( string inputString )
    {
        return !string.IsNullOrEmpty ( inputString ) && inputString.StartsWithFast ( "CH_" );
    }
    public static bool IsRideId ( string inputString )
    {
        return !string.IsNullOrEmpty ( inputString ) && inputString.StartsWithFast ( "RI_" );
    }
    public static bool IsPrizeWheelId ( string inputString )
    {
        return !string.IsNullOrEmpty ( inputString ) && inputString.StartsWithFast ( "PW_" );
    }
}
