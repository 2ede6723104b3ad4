/// <summary> Tracking events. The tracking service can't be had here: each event and its fields
/// go to the log where the call to the service would be. </summary>
public static class Track
{
    public static bool Disabled;

    public static void SpendGems( string scene, int gems, string what )
    {
        Send( "spend_gems", scene, gems, what );
    }

    public static void SpendGems_RefillChalices( int gems )
    {
        Send( "spend_gems_refill_chalices", gems );
    }

    public static void PurchaseGems( PremiumCurrencyPackDefinition def, int numPurchasesMade, int gems )
    {
        Send( "purchase_gems", def.UnityID, numPurchasesMade, gems );
    }

    public static void PurchaseGems_Failed( string reason )
    {
        Send( "purchase_gems_failed", reason );
    }

    static void Send( string eventName, params object[] fields )
    {
        if( Disabled )
        {
            return;
        }
        UnityEngine.Debug.Log( "Track " + eventName + ": " + string.Join( ", ", fields ) );
    }
}
